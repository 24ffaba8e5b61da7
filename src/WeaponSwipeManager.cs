/*
 * Acts as a touch pad on the weapon HUD. On release, a horizontal travel beyond a third of the
 * pad's width counts as a swipe, and ButtonsListener is asked to swap weapons left or right. A
 * shorter travel counts as a tap and requests a reload. The pad also renders what WeaponSlot
 * pushes to it: sprite, overheat gauge, ammo text, reload fill and a short error flash.
 * overHealImageEnabled and reloadImageActive remember whether each image is shown, so the images
 * are enabled and disabled only when the state changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class WeaponSwipeManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Image weaponImage;
	public Image overheatImage;
	public Image errorImage;
	public Image reloadImage;
	public Text ammoText;
	private ButtonsListener buttonListener;
	private Vector2 m_PreviousMouse;
	private Vector2 pointerDelta;
	private CanvasGroup errorCanvasGroup;
	private Image m_Image;
	private int m_Id = -1;

	private Vector3 m_StartPos;
	private Vector2 m_Center = new Vector2();  
	private string ammoInInventoryText;
	private string ammoInClipText;
	private bool touchSupported;
	private float touchPadWidth;
	private float currentFlashTime;
	private bool errorCorRunning;
	private bool overHealImageEnabled;
	private bool reloadImageActive; 

	void Start()
	{
		m_Image = GetComponent<Image>();
		m_Center = m_Image.transform.position;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			touchSupported = true;
		}
		 
		// The width is read once here, so later resizing of the pad does not change the swipe
		// threshold.
		touchPadWidth = transform.GetComponent<RectTransform>().rect.width; 
		buttonListener = ObjectFinder.GetButtonsListener();
		errorCanvasGroup = errorImage.GetComponent<CanvasGroup>();
		errorImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// The press point becomes the swipe origin, and the pointer id is kept for the release.
	/// </summary>
	public void OnPointerDown(PointerEventData data)
	{
		m_Id = data.pointerId;
		
		if (touchSupported)
		{ 
			m_Center = data.position; 
		}
		else
		{
			m_Center = Input.mousePosition;
		} 
	}

	public void OnPointerUp(PointerEventData data)
	{
		// pointerId is used as an index into Input.touches, so it is read only when that many
		// touches exist. Otherwise (a mouse) the release position from the event decides.
		if (Input.touchCount >= m_Id+1 && m_Id != -1)
		{
			pointerDelta = new Vector2(Input.touches[m_Id].position.x - m_Center.x, Input.touches[m_Id].position.y - m_Center.y);
		}
		else
		{
			pointerDelta = data.position - m_Center;
		}
		
		m_Id = -1; 

		// For a pad 300 wide the threshold is 100, so a travel of 120 swaps right and a travel of
		// -50 counts as a tap.
		if (pointerDelta.x > touchPadWidth/3){ Swipe(true);}
		else
		if (pointerDelta.x < -touchPadWidth/3){ Swipe(false);}
		else
		{
			Tap();
		}
	}

	private void Swipe(bool swipeRight)
	{
		buttonListener.PlayerWeaponSwap(swipeRight);
	}

	private void Tap()
	{
		buttonListener.PlayerAction(ActionsController.ActionType.Reload);
	}

	public void SetSprite(Sprite newSprite)
	{
		if (newSprite != null)
		{
             weaponImage.sprite = newSprite;
		}
	}

	/// <summary>
	/// A negative heat hides and empties the gauge, and a positive heat shows it. Exactly zero
	/// leaves the gauge visible with an empty fill.
	/// </summary>
	public void SetHeat(float heatPercent)
	{
		if (heatPercent < 0 && overHealImageEnabled)
		{
			overheatImage.fillAmount = 0;
			overheatImage.enabled = false;
			overHealImageEnabled = false;
			return;
		}

		if (heatPercent > 0 && !overHealImageEnabled)
		{
			overheatImage.enabled = true;
			overHealImageEnabled = true;
		}
		overheatImage.fillAmount = heatPercent;
	}

	/// <summary>
	/// Shown as "clip/inventory", so (35, 25) gives "25/35". An inventory of 999 shows as ∞, and
	/// any zero shows as a dash.
	/// </summary>
	public void SetText(int ammoInInventory, int ammoInClip)
	{ 
		if (ammoInInventory == 999)
		{
			ammoInInventoryText = " ∞ ";
		}
		else
		if(ammoInInventory == 0)
		{
			ammoInInventoryText = " - ";
		}
		else
		{
			ammoInInventoryText = ammoInInventory.ToString();
		}
		
		if(ammoInClip == 0)
		{
			ammoInClipText = " - ";
		}
		else
		{
			ammoInClipText = ammoInClip.ToString();
		} 

		
		ammoText.text = ammoInClipText + "/" + ammoInInventoryText;
	}

	/// <summary>
	/// In this overload only -999 shows as ∞.
	/// </summary>
	public void SetText(int ammoInInventory)
	{ 
		if (ammoInInventory == -999)
		{
			ammoText.text = " ∞ ";
		}
		else
		if(ammoInInventory == 0)
		{
			ammoText.text = " - ";
		}
		else
		{
			ammoText.text = ammoInInventory.ToString();
		}
		
	}

	/// <summary>
	/// The flag keeps flashes from overlapping. Nothing starts while the object is inactive,
	/// because a coroutine cannot start there.
	/// </summary>
	public void VisualiseError()
	{
		if(errorCorRunning) return;
		if (isActiveAndEnabled)
		{
			StartCoroutine(ShowFlashEffect()); 
		}
		
	}
	
	IEnumerator ShowFlashEffect()
	{
		errorCorRunning = true;
		errorImage.gameObject.SetActive(true);
		currentFlashTime = 0;
		float flashTime = 0.25f;

		while (currentFlashTime < flashTime)
		{ 
			errorCanvasGroup.alpha = (flashTime - currentFlashTime) / flashTime;
			currentFlashTime += Time.deltaTime;
			yield return null;
		}
		errorImage.gameObject.SetActive(false);
		errorCorRunning = false;
	}

	void OnDisable()
	{
		// A flash stopped by the disable ends here, so the next error can flash again.
		errorImage.gameObject.SetActive(false);
		errorCorRunning = false;
	}
	
	/// <summary>
	/// Values of 1 or more hide the image; anything lower shows it, so the 0 sent by EnableSlot
	/// shows an empty fill.
	/// </summary>
	public void VisualiseReload(float reloadPercent)
	{ 
		if (reloadPercent >= 1 && reloadImageActive)
		{
			reloadImage.fillAmount = 0;
			reloadImage.enabled = false;
			reloadImageActive = false;
			return;
		}

		if (reloadPercent < 1 && !reloadImageActive)
		{
			reloadImage.enabled = true;
			reloadImageActive = true;
		}
		reloadImage.fillAmount = reloadPercent;
	}
}
