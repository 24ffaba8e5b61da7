/*
 * A UI button that toggles one static defensive/offensive drone mode shared by every instance.
 * Each press flips the flag, swaps the button sprite, and pushes the mode to the Ai of each
 * searchable character owned by the local player whose power is nonzero. It then plays a short
 * fade flash. Awake resets the mode to defensive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof (Button))]
public class DroneModeControl : MonoBehaviour {
	public Image flashImage;
	public Sprite defenciveSprite;
	public Sprite offensiveSprite;
	[SerializeField]
	public static bool defenciveMode=true;
	public static bool DefenceMode{
        get{return defenciveMode;}
    }
	private Image buttonImage;
	private Ai ai;
	private int myPlayerId;
	private Coroutine buttonFlashCor;

  void Awake () {
    buttonImage=GetComponent<Image>();
		defenciveMode=true;
		GetComponent<Button>().onClick.AddListener ( () =>
		{
		    SwitchDroneMode();
		} );
		buttonImage.sprite=(defenciveMode)?defenciveSprite:offensiveSprite;
	}
	
	public void SwitchDroneMode() {
	   defenciveMode=!defenciveMode;
	   buttonImage.sprite=(defenciveMode)?defenciveSprite:offensiveSprite;
	   SetDroneMode(defenciveMode);
	   // Stopping the previous flash keeps two fades from fighting over the same alpha.
	   if (buttonFlashCor!=null) {
	       StopCoroutine(buttonFlashCor);
	   }
	   if (flashImage!=null) {
	       buttonFlashCor= StartCoroutine(ShowFlashEffect());
	   }
	}
	
  private void SetDroneMode(bool mode) {
    myPlayerId=PlayerSpawner.PlayerId;
    foreach (SearchableCharacter sc in CharacterStats.searhableCharacters) {
      if (sc.scPlayerId==myPlayerId && sc.scPower!=0) {
        ai=sc.GetComponent<Ai>();
        if (ai!=null && ai.isActiveAndEnabled) {
          ai.SetDroneMode(mode);
        }
      }
    }
  }
    
    IEnumerator ShowFlashEffect() {
        flashImage.gameObject.SetActive(true);
        // flashImage needs a CanvasGroup component for the fade to work.
        CanvasGroup canvasGroup=flashImage.GetComponent<CanvasGroup>();
        float currentFlashTime=0;
        float flashTime=0.5f;
        while (currentFlashTime<flashTime) {
            // Alpha fades linearly from 1 to 0 over 0.5 s. At 0.25 s it is 0.5.
            canvasGroup.alpha=(flashTime-currentFlashTime)/flashTime;
            currentFlashTime+= Time.deltaTime;
            yield return null;
        }
        flashImage.gameObject.SetActive(false);
        yield break;
    }
    
    /// <summary>
    /// This hides the flash if the component is disabled during a fade.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();
        if (flashImage!=null) {
            flashImage.gameObject.SetActive(false);
        }
    }

}
