using System.Collections;
using UnityEngine;
using UnityEngine.UI;


// <summary>
// Description: Class implement logic for displaying experience in UI.
// Have ref to visualisation items for experience accumulation.
// Visulase slided, text and rank sprite. Could setup exp bonus, and effect for it if need.
// </summary>
public class ExperienceVisualizer : MonoBehaviour {

    #region Public_FIELDS



    // Object for changing soldier rank image in UI.
    public Sprite[ ] rankSprites;


    public Image rankImage;


    // Slider for showing experiance growth.
    public Slider expSlider;



    // Text for displaying current experience.
    public Text xpText;



    // Text for displaying current soldier level.
    public Text levelText;



    // Text, where displaying experience bonus for current session.
    public Text expBonusText;

    public Color flashEfectColor;

    public static ExperienceVisualizer _instance;

    #endregion Public_FIELDS


    #region ExpVisualizerProperties

    // Current player experience amount.
    private int currentExperince;


    // Level max experience amount.
    private int maxExperience;


    // Bonus point amount, that reward for session.
    private float bonusExperiance;


    // Experience count, when current level started.
    private float currentLevelExperinceStart;


    // Experience count, when current level should be complited.
    private float currentLevelExperinceEnd;


    // Experience points for current level.
    private float currentLevelExperinceCount;


    // Timer controlling exp bonus text show time.
    private float effectShowTime;

    // Max time, until exp bonus text will be visible.
    private float effectMaxShowTime = 2f;

    private float bonusAccumulated;


    // Current level state, that should be increased on change propagetd by slider or new level awardes.
    private int currentLevel = -1;


    // Current level state, that should be increased on change propagetd.
    private int newLevel;


    // Experience count needed for the first level.
    private readonly int firstLevelExpCount = 3000;



    // Components required for preporly progress bar works was succeful found.
    private bool componentsFound;


    private bool effectCorRunning;


    // Exp bonus effect play for definite time. Coroutin var.
    private Coroutine expEffectCoroutine;



    private GameObject expEffectGameObject;


    private Animator expEffectAnimator;


    private readonly float levelRiseSpeed = 1.35f;


    #endregion ExpVisualizerProperties


    #region UNITYEVENTS

    /// <summary>
    /// Guarded because a static update call can reach FindComponents before Start runs.
    /// </summary>
    private void Start() {
        if ( !componentsFound )
            FindComponents();
    }

    private void FindComponents() {
        if ( expBonusText != null ) {
            expEffectGameObject = expBonusText.transform.parent.gameObject;
            expEffectGameObject.SetActive( false );
            expEffectAnimator = expEffectGameObject.GetComponent< Animator >();
        }

        // Experience cap is the start of level index 99 (shown as "100"): 3000 * 99^1.35, about
        // 1.48 million.
        maxExperience = ( int ) ( firstLevelExpCount * Mathf.Pow( 99, levelRiseSpeed ) );
        currentExperince = CurrencyExpManager.GetExperienceCount();
        currentExperince = currentExperince <= maxExperience ? currentExperince : maxExperience;

        // Next level experience count (firstLevelExpCount * (currentLevel^1.35f))
        currentLevel = Mathf.FloorToInt( Mathf.Pow( ( currentExperince / ( float )firstLevelExpCount ), 1f / levelRiseSpeed ) );

        UpdateVisualisation( true );

        componentsFound = true;
    }

    #endregion UNITYEVENTS


    #region VisualizeExperience

    /// <summary>
    /// Update ui, depending on player experiance.
    /// </summary>
    /// <param name="_currentExperience">Player exp nowadays.</param>
    /// <param name="_localData">If no need send exp details data to analytycs.</param>
    private void UpdateExperienceVisualisationInstance( int _currentExperience, bool _localData = true ) {
        if ( !componentsFound )
            FindComponents();

        // The gain is measured against the previous clamped value. A loss gives a negative bonus,
        // and no pop-up is shown for it.
        bonusExperiance = _currentExperience - currentExperince;
        currentExperince = _currentExperience;

        // Clamping keeps the level at or below 99 and inside the rank-sprite and slider range.
        currentExperince = currentExperince <= maxExperience ? currentExperince : maxExperience;

        // Next level experience count (firstLevelExpCount * (currentLevel^1.35f))
        newLevel = Mathf.FloorToInt( Mathf.Pow( ( currentExperince / ( float )firstLevelExpCount ), 1f / levelRiseSpeed ) );

        // If need change level and show highlight effect.
        if ( newLevel != currentLevel ) {
            // Apply new level.
            currentLevel = newLevel;
            UpdateVisualisation( true, bonusExperiance );
            // Levels are stored 0-based and shown 1-based.
            NotificationsManager.ShowNotification( NotificationsManager.NotificationType.NewLevel, ( currentLevel + 1 ).ToString() );

            if ( PlayerSpawner.myScoreCounter != null )
                PlayerSpawner.myScoreCounter.playerRank = currentLevel;
        }
        else
            UpdateVisualisation( false, bonusExperiance );
    }



    /// <summary>
    /// Updates ui visualisation experience gauge and text.
    /// </summary>
    private void UpdateVisualisation( bool _updateLevel, float _bonus = 0 ) {
        // The level bounds are recomputed only on a level change. Example: level 1 spans 3000 to
        // 7647 (3000 * 2^1.35), so the text shows "2000/4647" at 5000 exp.
        if ( _updateLevel ) {
            // experience count, when level started (firstLevelExpCount * (currentLevel ^ 1.35f))
            currentLevelExperinceStart = firstLevelExpCount * Mathf.Pow( currentLevel, levelRiseSpeed );

            // End level start experience count (firstLevelExpCount * ((currentLevel+1)^1.35f))
            currentLevelExperinceEnd = firstLevelExpCount * Mathf.Pow( ( currentLevel + 1 ), levelRiseSpeed );

            // del to get amount ofpoint earned
            currentLevelExperinceCount = currentLevelExperinceEnd - currentLevelExperinceStart;


            if ( expSlider != null ) {
                expSlider.minValue = currentLevelExperinceStart;
                expSlider.maxValue = currentLevelExperinceEnd;
            }

            if ( levelText != null )
                levelText.text = ( currentLevel + 1 ).ToString();


            if ( rankImage != null )
                rankImage.sprite = GetLevelSpriteInstance( currentLevel );
        }


        if ( xpText != null )
            xpText.text = ( int ) ( currentExperince - currentLevelExperinceStart ) + "/" + ( int ) currentLevelExperinceCount;


        if ( expSlider != null )
            expSlider.value = currentExperince;


        // A gain during a running pop-up restarts its two-second timer and updates the shown sum
        // instead of starting a second coroutine.
        if ( _bonus > 0 ) {
            // Accumulate exp bonus text.
            if ( effectCorRunning ) {
                effectShowTime = 0;
                bonusAccumulated += _bonus;

                if ( expBonusText != null )
                    expBonusText.text = "+" + ( int ) bonusAccumulated;
            }
            // Start exp bonus text coroutin.
            if ( !effectCorRunning ) {
                if ( expBonusText != null ) {
                    bonusAccumulated = 0;
                    expEffectCoroutine = StartCoroutine( ExpVisCoroutine( _bonus ) );
                }
            }

            // Restarting the animation from time 0 replays the pop-up effect on every gain.
            if ( expEffectAnimator != null )
                expEffectAnimator.Play( "PopUpSh", 0, 0f );
        }
    }


    /// <summary>
    /// Keeps the bonus object active until effectShowTime reaches effectMaxShowTime.
    /// UpdateVisualisation resets that timer to extend the display.
    /// </summary>
    protected IEnumerator ExpVisCoroutine( float _bonus ) {
        effectCorRunning = true;
        // Assumes expBonusText was found. It is only started when expBonusText is not null.
        expEffectGameObject.SetActive( true );
        expBonusText.text = "+" + ( int ) _bonus;

        effectShowTime = 0;

        while ( effectShowTime < effectMaxShowTime ) {
            effectShowTime += Time.deltaTime;

            yield return null;
        }

        expEffectGameObject.SetActive( false );

        effectCorRunning = false;
    }

    private void OnDisable() {
        if ( expEffectCoroutine != null )
            StopAllCoroutines();
        // The stopped pop-up coroutine no longer clears its flag, so the next gain starts a new one.
        effectCorRunning = false;
    }

    #endregion VisualizeExperience


    #region StaticAccess

    /// <summary>
    /// Static ref up to UI visualizer instoance.
    /// </summary>
    public static ExperienceVisualizer instance {
        // Lazy lookup. If no ExperienceVisualizer exists, this stays null and every static wrapper
        // throws NullReferenceException.
        get {
            if ( _instance == null )
                _instance = ( ExperienceVisualizer )FindObjectOfType( typeof(ExperienceVisualizer) );

            return _instance;
        }
    }


    public static void UpdateExperienceVisualisation( int _expCount, bool _localData = true ) { instance.UpdateExperienceVisualisationInstance( _expCount, _localData ); }


    public static Sprite GetLevelSprite( int _level ) { return instance.GetLevelSpriteInstance( _level ); }

    public static int GetLevel() { return instance.GetLevelInstance(); }

    public static float GetLevelFloat() { return instance.GetLevelFloatInstance(); }

    public static int GetExpCount( float _levProp ) { return instance.GetExpCountInstance( _levProp ); }

    #endregion StaticAccess


    /// <summary>
    /// Levels past the array get the last sprite. An empty array or a negative level throws
    /// IndexOutOfRangeException.
    /// </summary>
    private Sprite GetLevelSpriteInstance( int _level ) {
        if ( rankSprites.Length > _level )
            return rankSprites[ _level ];

        return rankSprites[ rankSprites.Length - 1 ];
    }



    private int GetLevelInstance() {
        // maxExperience is set in FindComponents, which may not have run yet.
        if ( !componentsFound )
            FindComponents();

        int exp = CurrencyExpManager.GetExperienceCount();
        exp = exp <= maxExperience ? exp : maxExperience;

        return Mathf.FloorToInt( Mathf.Pow( ( exp / ( float )firstLevelExpCount ), 1f / levelRiseSpeed ) );
    }


    private float GetLevelFloatInstance() {
        // maxExperience is set in FindComponents, which may not have run yet.
        if ( !componentsFound )
            FindComponents();

        int exp = CurrencyExpManager.GetExperienceCount();
        exp = exp <= maxExperience ? exp : maxExperience;

        float level =  Mathf.Pow( ( exp / ( float )firstLevelExpCount ), 1f / levelRiseSpeed );
        // Rounds to three decimals, e.g. 1.4596 becomes 1.46.
        return Mathf.Round( level * 1000 ) / 1000;
    }


    /// <summary>
    /// Maps a fractional level back to exp. Example: 1.5 gives 3000 + (7647 - 3000) * 0.5 = 5323.
    /// It writes the same start/end fields that the xp text reads.
    /// </summary>
    private int GetExpCountInstance( float _levProp ) {
        int levelInt = Mathf.FloorToInt( _levProp );
        float levelOffset = _levProp - levelInt;
        currentLevelExperinceStart = firstLevelExpCount * Mathf.Pow( levelInt, levelRiseSpeed );
        currentLevelExperinceEnd = firstLevelExpCount * Mathf.Pow( ( levelInt + 1 ), levelRiseSpeed );

        int expOffset = ( int ) ( ( currentLevelExperinceEnd - currentLevelExperinceStart ) * levelOffset );

        return ( int ) currentLevelExperinceStart + expOffset; // Next level experience count (firstLevelExpCount * (currentLevel^1.35f))
    }
}
