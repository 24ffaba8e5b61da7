/*
 * Drives the mission map. Awake gives each child LevelButton its index and this manager, refreshes
 * it, then selects the last available button without animation. Selecting a mission marks that
 * button active, places the marker on its map point, and slides the map to the negated point,
 * either at once or over a one-second coroutine. LeadLevel saves the chosen mission id and game
 * mode, switches Photon to offline mode with a local room, and loads the mission's scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionsManager :  MonoBehaviour
{
	public GameObject startMissionButton;
	
	private LevelButton[] levelButtons;
	private LevelButton selectedLevelButton;
	private LevelButton levelButton;
	public RectTransform mapRectTransform;
	public RectTransform markerRectTransform;
	
	private Vector3 targetMapCoordinates;
	
	private MenuManager menuManager;

	private bool loadingScene;

	private MissionData missionData;

	void Awake()
	{
		levelButtons = GetComponentsInChildren<LevelButton>();

		menuManager = ObjectFinder.GetMenuManager();

		for(int i =0;i<levelButtons.Length;i++)
		{
			levelButton = levelButtons[i];

			levelButton.missionsManager = this;
			levelButton.buttonIndex = i;

			levelButton.UpdateButton();
		}

		int j = levelButtons.Length;
		// Counts down from the last button, so the highest-indexed available mission is chosen; if
		// none is available, nothing is selected and missionData stays null.
		while(j-->0)
		{
			levelButton = levelButtons[j];
			if(levelButton.available)
			{
				SelectMission(levelButton.buttonIndex,false);
				break;
			}
		}
	}

	bool moveCorRunning;
	float moveCorTime;

	void OnEnable()
	{
		// StopAllCoroutines in OnDisable can end a slide before it clears the flag, so it is reset
		// here to let a later slide start.
		moveCorRunning = false;
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	public void SelectMission(int _buttonIndex, bool _slow = true)
	{
		selectedLevelButton = levelButtons[_buttonIndex];

		for(int i =0;i<levelButtons.Length;i++)
		{
			levelButtons[i].SetActive(false);
		}

		missionData = selectedLevelButton.missionData;

		selectedLevelButton.SetActive(true);
		// The map is moved by the negated button position so that the selected point sits at the
		// map's origin.
		targetMapCoordinates = -selectedLevelButton.mapCoordsTransform.localPosition;

		markerRectTransform.localPosition = selectedLevelButton.mapCoordsTransform.localPosition;

		if(_slow)
		{
			// A slide already running is retargeted by restarting its timer instead of starting a
			// second coroutine.
			if(moveCorRunning)
			{
				moveCorTime = 0f;
			}
			else
			{
				StartCoroutine(MapMoveCoroutine());
			}
		}
		else
		{
			mapRectTransform.localPosition = targetMapCoordinates;
		}
	}

	private void ShowStartMissionButton(bool _show)
	{
		startMissionButton.SetActive(_show);
	}

	private IEnumerator MapMoveCoroutine()
	{
		moveCorRunning = true;
		moveCorTime = 0f;

		while(moveCorTime<1f)
		{
			// The factor grows from 0 toward 1 and is applied to the remaining distance, so at 0.5
			// seconds each frame closes half of what is left.
			mapRectTransform.localPosition = Vector3.Lerp(mapRectTransform.localPosition,targetMapCoordinates,moveCorTime/1f);
			moveCorTime+= Time.deltaTime;
			yield return null;
		}

		moveCorRunning = false;
		yield break;
	}
	
	public void LeadLevel()
	{
		menuManager.clickPlay();

		if(!loadingScene){

			loadingScene = true;

			// MissionDataContainer reads this id back while Photon is in offline mode.
			PlayerPrefs.SetInt("ActiveMission", missionData.id);
			
			PlayerPrefs.SetInt("GameMode", (int)missionData.gameMode);
			
			PlayerPrefs.Save();
			
			PhotonNetwork.offlineMode = true;
			
			if(!PhotonNetwork.inRoom){
				PhotonNetwork.CreateRoom("oflineRoom");
			}

			SceneLoader.LoadLevel(missionData.sceneData.sceneName, ((int)missionData.gameMode).ToString());
			loadingScene = false;
		}	
	}
}
