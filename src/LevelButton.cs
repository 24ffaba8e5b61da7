/*
 * Drives one mission button in a menu: its lock state, colour, star bar and a one-time unlock
 * flash. UpdateButton must run first, because it caches the Image and menu manager that SetActive
 * and LeadLevel use. The rating is stored in PlayerPrefs under the mission's key: -1 means locked,
 * 0 means available and any value above 0 means completed. A second key, with "unl" appended,
 * records that the flash has played.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
	public MissionData missionData;

	public Text missionNameText;

	public Image lockedImage;

	public Image unlockedImage;

	public RectTransform ratingImageTransform;

	public RectTransform mapCoordsTransform;

	[Space(10f)]
	public Color completedColor;

	public Color availableColor;

	public Color selectedColor;

	[Space(10f)]
	public int buttonIndex;

	public bool available;

	public MenuManager menuManager;

	public MissionsManager missionsManager;

	[SerializeField]
	private int rating;

	private Color defaultColor;

	private Image buttonImage;

	private bool unlockedEffectShown;

	private bool loadingScene;

	public void UpdateButton()
	{
		buttonImage = GetComponent<Image>();
		missionNameText.text = missionData.missionName;
		menuManager = ObjectFinder.GetMenuManager();
		unlockedImage.enabled = false;
		// A missing key is written as -1, so later reads find an explicit locked value.
		if (!PlayerPrefs.HasKey(missionData.GetPlayerPrefsKey()))
		{
			rating = -1;
			PlayerPrefs.SetInt(missionData.GetPlayerPrefsKey(), rating);
			PlayerPrefs.Save();
		}
		else
		{
			rating = PlayerPrefs.GetInt(missionData.GetPlayerPrefsKey(), -1);
		}
		// A locked mission opens if it is available on start or the mission it follows is rated
		// above 0. The change to 0 is kept only in memory, and the stored -1 stays.
		if (rating < 0)
		{
			if (missionData.availableOnStart)
			{
				rating = 0;
			}
			else
			{
				string playerPrefsKey = missionData.availableAfterMission.GetPlayerPrefsKey();
				if (PlayerPrefs.GetInt(playerPrefsKey, -1) > 0)
				{
					rating = 0;
				}
			}
		}
		if (rating >= 0)
		{
			lockedImage.gameObject.SetActive(false);
			GetComponent<Button>().interactable = true;
			// The flash plays once. It is skipped if it was already shown in this session, if the
			// stored flag is set, or if the object is inactive, because a coroutine cannot start
			// on an inactive object.
			if (!unlockedEffectShown && PlayerPrefs.GetInt(missionData.GetPlayerPrefsKey() + "unl", 0) == 0 && gameObject.activeInHierarchy)
			{
				StartCoroutine(ShowFlashEffect(unlockedImage));
			}
		}
		else
		{
			lockedImage.gameObject.SetActive(true);
			GetComponent<Button>().interactable = false;
		}
		if (rating == 0)
		{
			defaultColor = availableColor;
			available = true;
		}
		else if (rating > 0)
		{
			defaultColor = completedColor;
			available = false;
		}
		else
		{
			defaultColor = availableColor;
			available = false;
		}
		VisualiseRating(rating);
	}

	private void VisualiseRating(int starsCount)
	{
		if (ratingImageTransform != null)
		{
			if (starsCount > 0)
			{
				// Each star is 32 units wide, so a rating of 3 gives a 96-unit bar.
				ratingImageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 32f * starsCount);
			}
			else
			{
				ratingImageTransform.GetComponent<Image>().enabled = false;
			}
		}
	}

	public void SetActive(bool _active)
	{
		buttonImage.color = ((!_active) ? defaultColor : selectedColor);
	}

	public void LeadLevel()
	{
		menuManager.clickPlay();
		// clickPlay still runs for a locked mission; only the mission selection is skipped.
		if (rating < 0)
		{
			return;
		}
		missionsManager.SelectMission(buttonIndex, true);
	}

	private IEnumerator ShowFlashEffect(Image image)
	{
		image.gameObject.SetActive(true);
		// UpdateButton disabled the Image itself.
		image.enabled = true;
		CanvasGroup canvasGroup = image.GetComponent<CanvasGroup>();
		float currentFlashTime = 0f;
		float flashTime = 0.3f;
		while (currentFlashTime < flashTime)
		{
			canvasGroup.alpha = currentFlashTime / flashTime;
			currentFlashTime += Time.deltaTime;
			yield return null;
		}
		currentFlashTime = 0f;
		flashTime = 1.5f;
		while (currentFlashTime < flashTime)
		{
			canvasGroup.alpha = (flashTime - currentFlashTime) / flashTime;
			currentFlashTime += Time.deltaTime;
			yield return null;
		}
		image.gameObject.SetActive(false);
		unlockedEffectShown = true;
		PlayerPrefs.SetInt(missionData.GetPlayerPrefsKey() + "unl", 1);
		PlayerPrefs.Save();
	}

	private void OnDisable()
	{
		// If the button is disabled mid-flash, the "unl" flag is never saved, so the flash plays
		// again on the next UpdateButton.
		StopAllCoroutines();
		unlockedImage.enabled = false;
	}
}
