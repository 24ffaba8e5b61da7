/*
 * Settings screen that hides the sign-in panels when it opens on any platform other than Android,
 * and otherwise moves them on or off screen as asked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIScreenSettings : UIScreen {
    public GameObject gpSignInPanel;
    public GameObject gpSignedInPanel;
    public GameObject gpPanel;

    /// <summary>
    /// Neither override calls the base, so this screen never toggles its dependingGameObject or
    /// dependingCanvas.
    /// </summary>
    protected override void ActionsOnActivation() {
        if (Application.platform != RuntimePlatform.Android) {
            HideGPButtons();
        }
    }
    
    protected override void ActionsOnDeactivation() {
    }
    
    /// <summary>
    /// Panels are shown or hidden by moving them to (0, 0) or (0, -1000) rather than by
    /// deactivating them; nothing happens unless both panels are assigned.
    /// </summary>
    public void ShowSignInButton(bool show) {
        if (gpSignedInPanel != null && gpSignInPanel != null) {
            Vector2 visiblePos = new Vector2(0, 0);
            Vector2 invisiblePosQuarter = new Vector2(0, -1000);
            if (show) {
                gpSignInPanel.GetComponent<RectTransform> ().anchoredPosition = visiblePos;			
                gpSignedInPanel.GetComponent<RectTransform> ().anchoredPosition = invisiblePosQuarter;			
            }
            else {
                gpSignInPanel.GetComponent<RectTransform> ().anchoredPosition = invisiblePosQuarter;			
                gpSignedInPanel.GetComponent<RectTransform> ().anchoredPosition = visiblePos;
            }
        }
    }

    public void HideGPButtons() {
        if (gpSignedInPanel != null && gpSignInPanel != null) {
            Vector2 invisiblePosQuarter = new Vector2(0, -1000);
            gpSignInPanel.GetComponent<RectTransform> ().anchoredPosition = invisiblePosQuarter;			
            gpSignedInPanel.GetComponent<RectTransform> ().anchoredPosition = invisiblePosQuarter;			
            // Only gpPanel is deactivated; the other two panels are just moved off screen.
            gpPanel.SetActive(false);
        }
    }
}
