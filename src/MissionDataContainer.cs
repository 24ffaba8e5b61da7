/*
 * Picks the current mission's data from one of two inspector-filled arrays, chosen by whether
 * Photon runs offline. GetMissionData goes through a lazily created singleton that reuses an
 * instance in the scene or instantiates the "MissionDataContainer" prefab from Resources and keeps
 * it across scene loads. Offline, the id comes from the saved "ActiveMission" value; online, from
 * the room's "diff" property.
 */
using UnityEngine;

public class MissionDataContainer : MonoBehaviour
{
	private static MissionDataContainer _instance;

	public MissionData[] missionDataSingleplayer;
	public MissionData[] missionDataMultiplayer;

	private MissionData[] missionDataArray;
	private MissionData missionData;
	
	
	private void Initialize()
	{

	}
	private MissionData GetMissionDataInstance(){
		int  missionId;
		bool singlePlayer;

		if(PhotonNetwork.offlineMode){
			missionId = PlayerPrefs.GetInt("ActiveMission", 0);
			singlePlayer = true;
		}else{
			string roomDiff = PhotonNetwork.room.CustomProperties["diff"].ToString();
			int.TryParse(roomDiff, out missionId);
			// Ids above 2 fall back to 0, and an unparsable value leaves TryParse's 0.
			missionId = missionId <= 2 ? missionId : 0;
			singlePlayer = false;
		}

		missionDataArray = singlePlayer ? missionDataSingleplayer : missionDataMultiplayer;

		for(int i = 0; i < missionDataArray.Length; i++){
			missionData = missionDataArray[i];
			if(missionData.id == missionId){
				return missionData;
			}
		}

		// Reached when no entry in the chosen array has the id.
		return null;
	}

	public static MissionData GetMissionData()
	{
		return MissionDataContainer.instance.GetMissionDataInstance();
	}
		
	public static MissionDataContainer instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (MissionDataContainer)FindObjectOfType(typeof(MissionDataContainer));

				if(_instance == null)
				{
					GameObject gameObject = GameObject.Instantiate(Resources.Load<GameObject>("MissionDataContainer"));
					_instance = gameObject.GetComponent<MissionDataContainer>();
					gameObject.name = "(singleton) "+ typeof(MissionDataContainer).ToString();
					
					DontDestroyOnLoad(gameObject);
				}
				
				_instance.Initialize();
			}

			return _instance;
		}
	}
}
