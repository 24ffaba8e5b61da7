/*
 * Runs an orbital-support button: a 60-second cooldown fills a child image each frame, and when it
 * expires the button becomes ready and plays a fading flash. Pressing while ready switches the
 * game manager to the orbital-support screen, and pressing early plays an error flash instead.
 * Awake finds the child images by name and starts the cooldown, and ResetCooldown restarts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrbitalSupportButtonHelper : MonoBehaviour
{
    bool activated;

    bool isReady;

    Image cooldownImage;
    Image flashImage;
    Image errorImage;

    GameManager gameManager;

    float timeLeft;
    float cooldownTime = 60f;

    float fillProportion;

    void Awake()
    {
        FindComponents();
        ResetCooldown();
    }

    void OnEnable()
    {
        flashImage.gameObject.SetActive(false);
        errorImage.gameObject.SetActive(false);
    }

    public void CallOrbitalSupport()
    {
        if (isReady)
        {
            gameManager.ChangeMode(UIScreen.UIScreenType.GameOrbitalSupportUI);
        }
        else
        {
            VisualiseError();
        }
    }

    void Update()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            // Fill rises from 0 to 1 as time passes, e.g. with 15 s left, (60 - 15) / 60 = 0.75.
            fillProportion = (cooldownTime - timeLeft) / cooldownTime;
            cooldownImage.fillAmount = fillProportion;
        }
        else
        {
            // Keeps SetReady and its flash to one run per cooldown.
            if (isReady) { return; }

            SetReady();
        }
    }

    void SetReady()
    {
        isReady = true;

        StartCoroutine(ShowFlashEffect(flashImage));
    }

    public void VisualiseError()
    {
        StartCoroutine(ShowFlashEffect(errorImage));
    }

    public void ResetCooldown()
    {
        timeLeft = cooldownTime;
        isReady = false;
    }

    IEnumerator ShowFlashEffect(Image image)
    {
        image.gameObject.SetActive(true);

        CanvasGroup canvasGroup = image.GetComponent<CanvasGroup>();

        float currentFlashTime = 0f;
        float flashTime = 0.5f;

        while (currentFlashTime < flashTime)
        {
            // Alpha falls linearly from 1 toward 0 over half a second, and the image needs a
            // CanvasGroup for this.
            canvasGroup.alpha = (flashTime - currentFlashTime) / flashTime;

            currentFlashTime += Time.deltaTime;

            yield return null;
        }

        image.gameObject.SetActive(false);
    }

    void FindComponents()
    {
        // Makes the child search run only once.
        if (activated) { return; }
        activated = true;

        gameManager = ObjectFinder.GetGameManager();

        Transform[] children = transform.GetComponentsInChildren<Transform>(true);

        foreach (Transform child in children)
        {
            if (child.name == "CooldownImage")
                cooldownImage = child.GetComponent<Image>();

            if (child.name == "FlashImage")
                flashImage = child.GetComponent<Image>();

            if (child.name == "ErrorImage")
                errorImage = child.GetComponent<Image>();
        }
    }

    void OnDisable()
    {
        // A flash stopped here can leave its image active, which OnEnable hides again.
        StopAllCoroutines();
    }
}
