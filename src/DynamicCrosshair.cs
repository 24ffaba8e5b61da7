/*
 * Drives a UI crosshair's size and a radial aim indicator. ChangeSizeConstant sets a lasting size
 * and ChangeSizeTemp a short kick. Each one starts its own coroutine, or resets that coroutine's
 * timer if it is already running. Both coroutines write the shared currentSize into the
 * RectTransform each frame, easing it toward targetSize. ChangeAimIndicator fills the indicator
 * image and changes its color when the fill reaches 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DynamicCrosshair : MonoBehaviour {

    public RectTransform crossHair;
    public RectTransform aimIndicator;

    [HideInInspector]
    public Image errorImage;

    public Color aimIndicatorReadyColor;
    public Color aimIndicatorDefaultColor;

    private Image aimIndicatorImage;
    private Vector2 initialSize;
    private Vector2 currentSize;
    private Vector2 currentSizeTemp;
    private Vector2 targetSize;

    private bool visCorRunning;
    private bool visCorTempRunning;
    private bool aimIndSetReady;

    private Coroutine changeSizeCor;
    private Coroutine changeSizeCorTemp;

    private float changeSizeTime;
    private float changeSizeTempTime;
    private float changeSizeMaxTime = 1f;
    private float changeSizeTempMaxTime = .2f;
    private float lastMultiplayer;

    private GameObject myGameObject;

    void Awake ()
    {
        // The inspector value is replaced by this object's own RectTransform. Its starting size is
        // the base that every multiplier scales.
        crossHair = GetComponent<RectTransform>();
        initialSize = crossHair.sizeDelta;
        currentSize = targetSize = initialSize;
        aimIndicatorImage = aimIndicator.GetComponent<Image>();
        aimIndicatorImage.enabled = false;
        errorImage.enabled = false;
        myGameObject = gameObject;
    }

    /// <summary>
    /// A coeff of 0 hides the indicator and restores the default color. Any other value shows it
    /// with that fill, switches to the ready color on reaching 1, and switches back when it drops
    /// below 1.
    /// </summary>
    public void ChangeAimIndicator(float coeff)
    {
        if (coeff == 0)
        {
            aimIndicatorImage.color = aimIndicatorDefaultColor;
            aimIndicatorImage.enabled = false;
            aimIndSetReady = false;
            return;
        }

        if (!aimIndicatorImage.enabled)
        {
            aimIndicatorImage.enabled = true;
        }

        aimIndicatorImage.fillAmount = coeff;

        if (!aimIndSetReady && coeff >= 1)
        {
            aimIndSetReady = true;
            aimIndicatorImage.color = aimIndicatorReadyColor;
            return;
        }
        else if (aimIndSetReady && coeff < 1)
        {
            aimIndSetReady = false;
            aimIndicatorImage.color = aimIndicatorDefaultColor;
        }
    }

    public void ChangeSizeConstant (float multiplier)
    {
        // Repeating the last multiplier does nothing, so a caller can pass it every frame without
        // restarting the ease.
        if(lastMultiplayer == multiplier)
        {
            return;
        }

        lastMultiplayer = multiplier;
        // Values under 1.6 snap to 1, so 1.2 gives initialSize and 2.0 doubles it.
        multiplier = multiplier >= 1.6f ? multiplier : 1;
        targetSize = initialSize * multiplier;     
        if (visCorRunning)     
        {
            // Resetting the timer makes the running coroutine ease toward the new target instead
            // of starting a second coroutine.
            changeSizeTime = 0;
        }
        else if (myGameObject.activeInHierarchy)
        {
            changeSizeCor = StartCoroutine(ChangeSizeCor());
        }    
    }

    public void ChangeSizeTemp (float multiplier)
    {        
        // Grows from the present size: 0.5 on a 100x100 crosshair gives 150x150.
        currentSizeTemp = currentSize * (1 + multiplier);
        if (visCorTempRunning)
        {
            changeSizeTempTime = 0;
        }
        else
        {
            changeSizeCorTemp = StartCoroutine(ChangeSizeCorTemp());
        }
    }

    protected IEnumerator ChangeSizeCor ()
    {
        visCorRunning = true;
        changeSizeTime = 0;

        while (changeSizeTime < changeSizeMaxTime)
        {
            // Because the start point is the moving currentSize and the fraction rises, the size
            // closes on the target faster as the second passes.
            currentSize = Vector2.Lerp(currentSize, targetSize, changeSizeTime/changeSizeMaxTime);
            crossHair.sizeDelta = currentSize;
            changeSizeTime += Time.deltaTime;
            yield return null;
        }
        
        visCorRunning = false;
    }

    protected IEnumerator ChangeSizeCorTemp ()
    {
        visCorTempRunning = true;
        changeSizeTempTime = 0;

        while (changeSizeTempTime < changeSizeTempMaxTime)
        {
            // Starts every frame from the fixed enlarged size, so the kick shrinks back evenly
            // over 0.2 s.
            currentSize = Vector2.Lerp(currentSizeTemp, targetSize, changeSizeTempTime/changeSizeTempMaxTime);
            crossHair.sizeDelta = currentSize;
            changeSizeTempTime += Time.deltaTime;
            yield return null;
        }
        
        visCorTempRunning = false;
    }

    void OnDisable()
    {
        if(changeSizeCor != null|| changeSizeCorTemp != null)
        {
            StopAllCoroutines();
        }
        // The stopped eases no longer run, so the next change starts them again.
        visCorRunning = false;
        visCorTempRunning = false;
    }

}
