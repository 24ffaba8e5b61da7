/*
 * Shows the local character's incoming damage as a number and a crosshair marker, with an optional
 * sound. It listens to CharacterStats.OnDamageReceived only while enabled. One coroutine runs the
 * fade. Later hits reset its timer instead of starting another, and close hits add to the shown
 * total.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DamageVisualiser : MonoBehaviour {

    public CanvasGroup canvasGroup;
    public CanvasGroup crossHairDamageInd;
    public Text damageText;

    public AudioSource damageAudio;

    private RectTransform damageTextTransform;
    private RectTransform crossHaairTransform;

    private Vector3 startScale = new Vector3(1, 1, 1); 

    private float scaleCoeff = 1;
    private float maxScaleCoeff = 1;

    private float damageMaxShowTime = 2f;
    private float timeFromLastHit;

    private bool visCorRunning;
    private Coroutine damageVisCor;

    private int damageNow;

    private float damageShowTime;
    private int damageInt;

    private float visulisationAlpha;

    private Image crossHairImage;

	// Use this for initialization
	void Awake () {
        damageTextTransform = damageText.GetComponent<RectTransform>();
        crossHaairTransform = crossHairDamageInd.GetComponent<RectTransform>();
        crossHairImage = crossHairDamageInd.GetComponent<Image>();
    }

    private void OnEnable()
    {

        CharacterStats.OnDamageReceived += VisualiseDamage;
        damageText.enabled = false;

    }

    public void VisualiseDamage(float damage, float coeff){

        damageInt = (int)damage;

        // The square root softens the size boost. For example, a coeff of 4 gives a maximum scale
        // of 2.
        maxScaleCoeff = Mathf.Pow(coeff, 0.5F);

        // Uses scaleCoeff from the last fade frame (1 before the first), not this hit's coeff.
        crossHaairTransform.localScale = startScale * scaleCoeff;

        // The coroutine is already showing a number. Hits under 0.2 s apart add up, so 10 then 15
        // at 0.1 s shows 25, while 15 arriving at 0.5 s shows 15. Resetting damageShowTime
        // restarts the full fade.
        if (visCorRunning){

            if (timeFromLastHit < 0.2f)
            {
                damageNow += damageInt;
            }
            else {
                damageNow = damageInt;
            }

            damageText.text = damageNow.ToString();

            timeFromLastHit = 0;
            damageShowTime = 0;

        }
        else {
            damageNow = damageInt;
            damageText.text = damageNow.ToString();

            // The coroutine sets visCorRunning before its first yield, so a hit in the same frame
            // already takes the running branch.
            damageVisCor = StartCoroutine(DamageVisCor());
        }

        if (SettingsManager.enableSounds) {

            // An already playing clip is left alone, so rapid hits don't restart it.
            if (!damageAudio.isPlaying)
            {
                damageAudio.Play();
            }

        }

    }



	protected IEnumerator DamageVisCor(){
        visCorRunning = true;

        damageText.enabled = true;
        crossHairImage.enabled = true;

        damageText.text = damageNow.ToString();

        damageShowTime = 0f;

        timeFromLastHit = 0;

        while (damageShowTime < damageMaxShowTime)
        {
            // The alpha runs from 2 down to 0 over 2 s. The group alpha stays at full for the
            // first second because CanvasGroup clamps to 1, then fades. The crosshair, offset by
            // -1, fades out during the first second only.
            visulisationAlpha = 2 * (1 - damageShowTime / damageMaxShowTime);
            canvasGroup.alpha = visulisationAlpha;
            crossHairDamageInd.alpha = visulisationAlpha - 1;

            // The text shrinks linearly from maxScaleCoeff to half of it over the show time.
            scaleCoeff = maxScaleCoeff * (0.5f + 0.5f * (1 - damageShowTime / damageMaxShowTime));

            damageTextTransform.localScale = startScale * scaleCoeff;

            damageShowTime += Time.deltaTime;
            timeFromLastHit += Time.deltaTime;

            yield return null;

        }

        damageText.enabled = false;
        crossHairImage.enabled = false;
        visCorRunning = false;
    }

    private void OnDisable()
    {
        // Stopping the coroutine and clearing the flag lets the next enable start a fresh fade.
        if (damageVisCor != null) {StopAllCoroutines();}
        CharacterStats.OnDamageReceived -= VisualiseDamage;

        visCorRunning = false;

        damageText.enabled = false;
        crossHairImage.enabled = false;
    }
}
