using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the state of one action button. Awake wires the Button click to ButtonsListener with
/// actionType. The cooldown image shows progress, and a fading flash is colored readyColor when the
/// action becomes ready and notReadyColor on error. isReady records whether the ready state was
/// already shown, so VisualiseCooldown switches state only when the cooldown goes between positive
/// and non-positive.
/// </summary>
public class WeaponSpecialButtonHelper : MonoBehaviour
{
	public ActionsController.ActionType actionType;
	public Color readyColor;
	public Color notReadyColor;
	public Text myText;
	public Image itemImage;

	public Image cooldownImage;
	public Image flashImage;
	private bool activated;
	private bool isReady;

	void Awake()
	{
		FindComponents();
	}

	public void EnableButton(bool _enable)
	{
		gameObject.SetActive(_enable);
	}

	void OnEnable()
	{
		flashImage.gameObject.SetActive(false);
	}

	private void VisualiseReady()
	{
		isReady = true;

        if(gameObject.activeInHierarchy)
		    StartCoroutine(ShowFlashEffect(flashImage != null));
	}

	public void SetText(string newText)
	{
		myText.text = newText;
	}
	public void SetItemImage(Sprite _sprite)
	{
		itemImage.sprite = _sprite;
	}

	/// <summary>
	/// The first positive value after being ready only resets the fill to 0 and returns; from the
	/// next call on the given percent is shown. For example, ready then 0.8 shows 0, and a
	/// following 0.7 shows 0.7.
	/// </summary>
	public void VisualiseCooldown(float cdPercent)
	{ 
		if (cdPercent > 0 && isReady)
		{
            Debug.Log("ShowTestNative");
            cooldownImage.fillAmount = 0;
            cooldownImage.enabled = true;
            isReady = false;
            return;
		}
		else 
		if (cdPercent <= 0 && !isReady)
		{
			cooldownImage.enabled = false;
			VisualiseReady();
		}

		cooldownImage.fillAmount = cdPercent;
	}

	public void VisualiseError()
	{
		StartCoroutine(ShowFlashEffect(false));
	}

	public void ResetCooldown()
	{
		cooldownImage.enabled = false;
		VisualiseReady();
	}

	/// <summary>
	/// isReady is cleared first so that VisualiseCooldown(1) skips the reset branch and shows a
	/// full fill.
	/// </summary>
	public void RefullCooldown()
	{ 
		cooldownImage.enabled = true;
		isReady = false;
		VisualiseCooldown(1);
	}

	/// <summary>
	/// Needs a CanvasGroup on the flash image; its alpha fades linearly from 1 to 0 over 0.5 s.
	/// </summary>
	IEnumerator ShowFlashEffect(bool _ready)
	{
		flashImage.gameObject.SetActive(true);
		flashImage.color = !_ready ? notReadyColor : readyColor;
		CanvasGroup canvasGroup = flashImage.GetComponent<CanvasGroup>();
		float currentFlashTime = 0;
		float flashTime = 0.5f;

		while (currentFlashTime < flashTime)
		{ 
			canvasGroup.alpha = (flashTime - currentFlashTime) / flashTime;
			currentFlashTime += Time.deltaTime;
			yield return null;
		}
		flashImage.gameObject.SetActive(false);
	}
    
	void OnClick()
	{
		ButtonsListener.instance.PlayerAction(actionType);
	}
	
	void FindComponents()
	{
		// The guard keeps the click listener from being added more than once.
		if(activated) return;
		activated = true;
		
		GetComponent<Button>().onClick.AddListener(OnClick);
	}
}
