/*
 * Spawns networked enemies or bonuses from a launcher. Start finds the BarrelEnd and SpownPoint
 * children and picks owner ids by type. OnEnable prepares a flash pool and refills the resource
 * count. SpawnEnemy plays the flash on every client, while only the master client creates the
 * object and assigns it those ids.
 */
using UnityEngine;

public class Spawner : MonoBehaviour 
{
    public enum SpawnObjType { Enemy, Bonus }
    public SpawnObjType spawnObjType;
    private int playerId;
    private int teamId;

	public GameObject enemyPrefab;
	public GameObject flashPrefab;

    private GameObject spawnedObject;
    private NetworkAgent na;

	public int startSpownResource;
	public float spownRate = 60;

	private int spownResource;
	private Transform barrelEndTransform;
	private Transform spownPointTransform;

	private float angle;
	private int enemyPower;
	private int playersCount;

	private float enemyPowerIncreaseCoeff;


	void Start()
	{
		barrelEndTransform = transform.Find ("BarrelEnd").GetComponent<Transform> ();
		spownPointTransform = transform.Find ("SpownPoint").GetComponent<Transform> ();

        if (spawnObjType == SpawnObjType.Bonus)
        {
            // Fixed negative ids mark the spawned object as a bonus or an enemy rather than a
            // player.
            playerId = -999;
            teamId = -999;
        } else
        {
            playerId = -777;
            teamId = -777;
        }
	}

    public GameObject getEnemyPrefab()
    {
        return (enemyPrefab);
    }

	public void SpawnEnemy()
	{
		if(flashPrefab != null)
		{
			flashPrefab.Spawn(barrelEndTransform.position, barrelEndTransform.rotation);
		}

        if (PhotonNetwork.isMasterClient)
        {
            // A scene object belongs to the room rather than to the master client; it is placed at
            // the barrel end and turned to match the spawn point.
            spawnedObject = PhotonNetwork.InstantiateSceneObject(enemyPrefab.name, barrelEndTransform.position, spownPointTransform.rotation, 0, null);
        }


        // Only the master has the new object to set up.
        na = PhotonNetwork.isMasterClient ? spawnedObject.GetComponent<NetworkAgent>() : null;
        if (na != null)
        {
            na.SetCharacter(playerId, teamId, 0);
        }

        angle += 90;
		spownResource -- ;
	}

	void OnEnable()
	{
		if (flashPrefab != null)
		{
			// Five flashes are pooled in advance.
			flashPrefab.CreatePool (5);
		}

		angle = transform.rotation.z;

		StopAllCoroutines ();

		spownResource = startSpownResource;
	}

	void OnDisable()
	{
	}


}
