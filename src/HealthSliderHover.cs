/*
 * Places a world-space unit's health bar and name label in screen space and decides when they
 * show. Initialize parents the bar to the health-bar canvas and the label to the text canvas,
 * colours the bar, and makes it either permanent (maxLifeTime 0) or transient (2 s). FollowOwner
 * runs every frame. While showCorRunning is raised, it projects the owner's position through the
 * main camera and either places bar and label at fixed pixel offsets above it or parks them far
 * off screen. For transient bars, SetValue starts Show, which fades the bar out and then calls
 * DisableHealthSlider to stop every coroutine and hide it until the next hit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HealthSliderHover : HealthSlider
{
    public Text nameText;

    public float baseHealthBarOffset = 1f;
    public float baseNameOffset = 1.05f;

    public Image sliderImage;
    public Image chatIconImage;

    /// <summary>
    /// Seconds a transient bar stays after a hit, and 0 marks a permanent bar; Initialize and
    /// UpdateProps overwrite the inspector value with 0 or 2.
    /// </summary>
    public float maxLifeTime = 2f;

    public Color allyColor = new Color(0f, 1f, 0f, 0.5f);
    public Color enemyColor = new Color(1f, 0f, 0f, 0.5f);
    public Color teamColor = new Color(1f, 0f, 0f, 0.5f);

    float lifeTime;
    float fadeTime;
    float stayTime;
    float showChatIconTime;
    float screenLeftBorder;
    float screenRightBorder;
    float screenTopBorder;
    float screenBottomBorder;

    private Transform ownerTransform;
    private Transform myTransform;
    private Transform textTransform;

    CanvasGroup canvasGroup;
    Vector3 healthBarOffset;
    Vector3 nameOffset;
    Vector3 worldPos;
    Vector3 screenPos;
    Vector3 directionToTarget;
    Transform cameraTransform;
    Coroutine followOwnerCor;
    Coroutine showCor;
    Coroutine showChatIconCor;

    bool initialized;
    bool showCorRunning;
    bool followCorRunning;
    bool showChatIconCorRunning;
    /// <summary>
    /// Set while bar and label sit at the off-screen park position; FollowOwner re-parks only when
    /// this is clear, and ShowChatMessageIcon ignores icons while it is set.
    /// </summary>
    bool sliderParked;

    Camera mainCamera;

    /// <summary>
    /// Alpha a shown bar starts from; SetInvisible drops it to 0 so the bar of an invisible owner
    /// shows nothing.
    /// </summary>
    float maxAlpha = 1f;

    float coeff;

    /// <summary>
    /// myTransform is assigned only in FindComponents, so that must have run before this. Own-team
    /// units get a permanent bar; for them showCorRunning is raised without running Show, so
    /// FollowOwner places the bar from the first frame.
    /// </summary>
    public override void Initialize(Transform _owner, string _ownerName, bool _isPlayer, bool _myTeam,bool _myActor)
    {
        ownerTransform = _owner;

        Transform canvasTransform = ObjectFinder.GetHealthBarCanvasTransform();
        Transform textCanvasTransform = ObjectFinder.GetTextCanvasTransform();
        mainCamera = ObjectFinder.GetCamera();
        cameraTransform = mainCamera.transform;

        if (canvasTransform == null)
        {
            Destroy(gameObject);
        }

        if (_myTeam)
        {
            maxLifeTime = 0f;
        }
        else
        {
            maxLifeTime = 2f;
        }

        myTransform.SetParent(canvasTransform, false);
        myTransform.localScale = new Vector3(1f, 1f, 1f);

        if (nameText != null)
        {
            textTransform = nameText.transform;
            textTransform.SetParent(textCanvasTransform);
            nameText.text = _ownerName;
        }

        // Colour precedence is own actor, then team, then enemy, so an actor that is both mine and
        // my team's gets allyColor.
        if (_myActor)
        {
            sliderImage.color = allyColor;
        }
        else if (_myTeam)
        {
            sliderImage.color = teamColor;
        }
        else
        {
            sliderImage.color = enemyColor;
        }

        // Transient bars start hidden and wait for SetValue to show them.
        if (maxLifeTime > 0f)
        {
            DisableHealthSlider();
        }
        else
        {
            showCorRunning = true;
            followOwnerCor = StartCoroutine(FollowOwner());
        }

        if (chatIconImage != null)
        {
            chatIconImage.enabled = false;
        }

        // The bar stays parked until FollowOwner finds the owner on screen.
        ParkSlider();
        initialized = true;
    }

    public override void ShowChatMessageIcon(Sprite _sprite)
    {
        base.ShowChatMessageIcon(_sprite);

        if (sliderParked) { return; }

        if (chatIconImage != null)
        {
            chatIconImage.sprite = _sprite;

            // A running ShowChatIcon picks up the reset counter, so a new message restarts the 3 s
            // display instead of starting a second coroutine.
            if (showChatIconCorRunning)
            {
                showChatIconTime = 0f;
            }
            else
            {
                showChatIconCor = StartCoroutine(ShowChatIcon());
            }
        }
    }

    void ParkSlider()
    {
        // -5000 px on both axes lies outside the screen, hiding the bar without deactivating it.
        myTransform.position = new Vector3(-5000f, -5000f, 0f) + healthBarOffset;

        if (textTransform != null)
        {
            textTransform.position = new Vector3(-5000f, -5000f, 0f) + nameOffset;
        }

        sliderParked = true;
    }

    public override void UpdateProps(bool _isPlayer, bool _isAlly, bool _myActor)
    {
        // Unlike Initialize, only two colours are used here: allies get allyColor and everyone
        // else gets enemyColor.
        sliderImage.color = _isAlly ? allyColor : enemyColor;

        // Only an allied player or my own actor keeps a permanent bar; every other case makes it
        // transient and hides it.
        if (_isAlly && (_isPlayer || _myActor))
        {
            maxLifeTime = 0f;
        }
        else
        {
            maxLifeTime = 2f;
        }

        if (maxLifeTime > 0f)
        {
            DisableHealthSlider();
        }
        else
        {
            // A bar that DisableHealthSlider hid shows again now that it is permanent.
            myTransform.gameObject.SetActive(true);
            if (!showCorRunning)
            {
                // With maxLifeTime 0, Show sets the alpha and ends at once with showCorRunning
                // still raised, which is what lets FollowOwner place the bar.
                showCor = StartCoroutine(Show());
            }
            followOwnerCor = StartCoroutine(FollowOwner());
        }
    }

    void OnEnable()
    {
        // initialized keeps this from starting FollowOwner before Initialize has set
        // ownerTransform and the camera.
        if (!followCorRunning && initialized)
        {
            followOwnerCor = StartCoroutine(FollowOwner());
        }

        // DisableHealthSlider hides the label with the bar, so it shows again with it.
        if (textTransform != null)
        {
            textTransform.gameObject.SetActive(true);
        }
    }

    public override void SetValue(bool show, float health, float maxHealth)
    {
        base.SetValue(show, health, maxHealth);

        // Permanent bars ignore hits; their visibility is handled by Initialize, UpdateProps and
        // SetInvisible.
        if (show && maxLifeTime > 0f)
        {
            if (!myTransform.gameObject.activeSelf)
            {
                myTransform.gameObject.SetActive(true);                
            }

            if (!showCorRunning)
            {
                showCor = StartCoroutine(Show());
            }
            else
            {               
                // Already fading: a new hit restores the full alpha (maxAlpha) and restarts the
                // countdown.
                canvasGroup.alpha = maxAlpha;
                lifeTime = 0f;
            }
        }
    }

    public override void SetInvisible(bool invisible)
    {
        if (invisible)
        {
            maxAlpha = 0f;

            // Transient bars pick up maxAlpha on their next Show, but permanent ones have no Show
            // running to do that, so their alpha is set here.
            if (maxLifeTime == 0f)
            {
                canvasGroup.alpha = 0f;
            }
        }
        else
        {
            maxAlpha = 1f;

            if (maxLifeTime == 0f)
            {
                canvasGroup.alpha = 1f;
            }
        }

        if (nameText != null)
        {
            nameText.enabled = !invisible;
        }
    }

    IEnumerator ShowChatIcon()
    {
        showChatIconCorRunning = true;

        chatIconImage.enabled = true;

        showChatIconTime = 0f;
        Color color = chatIconImage.color;
        color.a = 1f;

        float showTime = 3f;
        float fadeTime = .2f;

        // The icon shows at full alpha for 3 s and fades linearly over the last 0.2 s: at 2.9 s
        // alpha is (3 - 2.9) / 0.2 = 0.5.
        while (showChatIconTime < showTime)
        {
            if (showChatIconTime > showTime - fadeTime)
            {
                color.a = (showTime - showChatIconTime) / fadeTime;
            }
            else
            {
                color.a = 1f;
            }

            chatIconImage.color = color;

            showChatIconTime += Time.deltaTime;
            yield return null;
        }

        showChatIconCorRunning = false;

        chatIconImage.enabled = false;
    }

    IEnumerator Show()
    {
        showCorRunning = true;
        lifeTime = 0f;
        // A third of the life is spent fading: with maxLifeTime 2, fadeTime is about 0.67 s and
        // stayTime about 1.33 s.
        fadeTime = maxLifeTime / 3f;
        stayTime = maxLifeTime - fadeTime;

        canvasGroup.alpha = maxAlpha;
        // Two frames pass before counting starts, so the bar holds slightly longer than
        // maxLifeTime.
        yield return null;
        yield return null;

        while (lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;

            if (lifeTime > maxLifeTime - fadeTime)
            {
                // Alpha falls from maxAlpha to 0 over the fade; with the numbers above, at
                // lifeTime 1.5 it is 1 - (1.5 - 1.33) / 0.67 = 0.75.
                canvasGroup.alpha = maxAlpha - (lifeTime - stayTime) / fadeTime;
            }

            yield return null;
        }

        // A bar made permanent (maxLifeTime 0) stays shown, its flag raised for FollowOwner.
        if (maxLifeTime == 0f) { yield break; }

        showCorRunning = false;

        DisableHealthSlider();
    }

    IEnumerator FollowOwner()
    {
        followCorRunning = true;

        while (true)
        {
            // showCorRunning doubles as the bar being visible; while it is clear, the loop idles
            // without moving anything.
            if (showCorRunning)
            {
                worldPos = ownerTransform.position;
                screenPos = mainCamera.WorldToScreenPoint(worldPos);
                directionToTarget = worldPos - cameraTransform.position;

                // The dot product rejects points behind the camera, whose projection can still
                // land inside the screen. The bounds from FindComponents allow a margin around the
                // screen, so the bar of an owner just past an edge stays partly visible.
                if (
                    Vector3.Dot(cameraTransform.forward, directionToTarget) > 0 &&
                    screenPos.x < screenRightBorder &&
                    screenPos.x > screenLeftBorder &&
                    screenPos.y < screenBottomBorder &&
                    screenPos.y > screenTopBorder
                    )
                {
                    sliderParked = false;

                    // Offsets are in pixels and are added to the projected screen position.
                    myTransform.position = screenPos + healthBarOffset;

                    if (textTransform != null)
                    {
                        textTransform.position = screenPos + nameOffset;
                    }
                }
                else
                {
                    if (!sliderParked)
                    {
                        ParkSlider();
                    }
                }
            }

            yield return null;
        }
    }

    public override void DisableHealthSlider()
    {
        base.DisableHealthSlider();

        // This also stops FollowOwner and Show, so their flags are cleared here: OnEnable can
        // restart FollowOwner and the next hit starts Show.
        StopAllCoroutines();
        followCorRunning = false;
        showCorRunning = false;

        myTransform.gameObject.SetActive(false);

        if (nameText != null)
        {
            // The label was reparented to the text canvas, so it has to be hidden on its own.
            textTransform.gameObject.SetActive(false);
        }

        // StopAllCoroutines ended ShowChatIcon as well, so its flag is cleared and the icon hidden
        // by hand.
        showChatIconCorRunning = false;

        if (chatIconImage != null)
        {
            chatIconImage.enabled = false;
        }

        ParkSlider();
    }

    public override void DestroyHealthSlider()
    {
        base.DestroyHealthSlider();

        if (followOwnerCor != null || showCor != null || showChatIconCor != null)
        {
            StopAllCoroutines();
        }

        if (textTransform != null)
        {
            // Putting the label back under this object lets the Destroy below remove it together
            // with the bar.
            textTransform.SetParent(myTransform);
        }

        Destroy(gameObject);
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = transform;
        canvasGroup = GetComponent<CanvasGroup>();

        // Offsets scale with screen height: at 1080 px, the bar sits 1080 / 12 * 1 = 90 px above
        // the owner and the name 94.5 px.
        float screenHeight = Screen.height;

        healthBarOffset = new Vector3(0, screenHeight / 12f * baseHealthBarOffset, 0);
        nameOffset = new Vector3(0, screenHeight / 12f * baseNameOffset, 0);

        // The accepted projection range for x runs from -width/8.3 to 1.2 × width, and likewise
        // for y; at 1920 px wide that is about -231 to 2304.
        screenLeftBorder = -Screen.width / 8.3f;
        screenRightBorder = Screen.width * 1.2f;
        screenTopBorder = -Screen.height / 8.3f;
        screenBottomBorder = Screen.height * 1.2f;
    }
}
