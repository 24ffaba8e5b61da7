/*
 * Fades a single GameObject in and out through its CanvasGroup, with no UIManager involved.
 * ActivateScreen makes the object active, enables input and starts a fade-in. DeactivateScreen
 * disables input at once and deactivates the object when the fade-out ends. The screenActivated
 * flag turns repeated calls into no-ops, and subclasses hook in through ActionsOnActivation and
 * ActionsOnDeactivation.
 */
using UnityEngine;
using System.Collections;

public class UISingleScreenBase : MonoBehaviour {

    private bool screenActivated;               // tracks whether screen is activated

    private CanvasGroup canvasGroup;

    private bool screenLocalized;

    public float activateAnimTime = 0.2f;
    public float deactivateAnimTime = 0.2f;          

    public bool ScreenActivated {
        get {
            return screenActivated;
        }
    }

    protected void Awake() {
        FindComponents();
    }

    /// <summary>
    /// Activates the screen according to its properties.
    /// </summary>
    public virtual UISingleScreenBase ActivateScreen() {
        // Returns null when already active and this otherwise, so a caller can tell whether the
        // call changed anything.
        if (screenActivated) {
            return null;
        }
        // An object that starts inactive has not run Awake yet, so the CanvasGroup is fetched
        // here; SetActive(true) below then runs Awake, which sets alpha to 0 before the fade-in.
        if (canvasGroup == null) {
            canvasGroup = GetComponent<CanvasGroup> ();
        }
        canvasGroup.interactable = true;
        screenActivated = true;
        // A fade-out still running from a quick deactivation would hide the screen when it ends.
        StopAllCoroutines();
        // The object must be active before StartCoroutine can run the fade.
        gameObject.SetActive(true);

        ActionsOnActivation();

        StartCoroutine(ActivateScreenCor());


        return this;
    }
    
    public virtual void DeactivateScreen() {
        if (!screenActivated) {
            return;
        }
        if (canvasGroup == null) {
            canvasGroup = GetComponent<CanvasGroup> ();
        }

        canvasGroup.interactable = false;

        ActionsOnDeactivation();
        screenActivated = false;
        
        StartCoroutine(DeactivateScreenCor());
        
    }

    public virtual void Localize () {
        if (screenLocalized == false) {
            LocalisationManager.Initialise(gameObject);
            screenLocalized = true;
        }
    }

    protected IEnumerator ActivateScreenCor() {
        float effectStartTime = Time.realtimeSinceStartup;
        float effectEndTime = Time.realtimeSinceStartup + activateAnimTime;
        
        // Real time keeps the fade running when Time.timeScale is 0; with 0.2 s, alpha is 0.5
        // after 0.1 s.
        while (Time.realtimeSinceStartup <= effectEndTime) {
            canvasGroup.alpha = (Time.realtimeSinceStartup - effectStartTime)/activateAnimTime;
            yield return null;
        }
        canvasGroup.alpha = 1f;
    }
    
    protected IEnumerator DeactivateScreenCor() {
        float effectStartTime = Time.realtimeSinceStartup;
        float effectEndTime = Time.realtimeSinceStartup + deactivateAnimTime;
        while (Time.realtimeSinceStartup <= effectEndTime) {
            canvasGroup.alpha = 1 - (Time.realtimeSinceStartup - effectStartTime)/deactivateAnimTime;
            yield return null;
        }
        canvasGroup.alpha = 0f;
        gameObject.SetActive(false);
    }
    
    protected virtual void ActionsOnActivation () {
    }
    
    protected virtual void ActionsOnDeactivation() {
    }

    protected virtual void FindComponents() {

        canvasGroup = GetComponent<CanvasGroup>();
        
        canvasGroup.alpha = 0f;
        
    }

    private void OnDisable() {
        StopAllCoroutines();
    }
}
