/*
 * Runs a timed training mission. Each frame the coroutine counts the mission time down, spawns a
 * target at the next respawn point at most about every 0.5 s while fewer than maxTargetsCount
 * exist, and refreshes the timer text every 0.5 s. When time runs out it ends the game, winning
 * only if the score is above pointsToWin, and removes the remaining targets.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DirectorTraining : Director {
	public GameObject targetPrefab;
	public int maxTargetsCount = 4;
    private GameObject[] respawnPositions;
    private Text timerText;
    private int myLevNum;
    private int pointsToWin;
    private float spawnCooldown;
    private int spawnPosCount;

    private float timerCoolDown;
    private float timeLeft;
    private float minutesLeft;
    private float secondsLeft;
    private int currentSpawnPosNum=0;
    private int spawnedTargetsCount;
	
	public override void DirectorStart() {
		base.DirectorStart();
        
        // The countdown starts from the mission's maxGameTime. pointsToWin is read from
        // missionData in FindElements.
        timeLeft = missionData.maxGameTime;
        
        GameManager gm = ObjectFinder.GetGameManager();
        GameObject timerPanel = gm.timerPanel;
        timerPanel.SetActive(true);
        timerText=timerPanel.GetComponentInChildren<Text>();
		StartCoroutine(TargetsSpawnCor());
	}
	
	public override void SetLevelRating(bool _win) {
		// Each fifth of pointsToWin above the target earns one rating point. For example,
		// pointsToWin 100 and score 160 give floor(60/20)=3. Scores below the target give negative
		// values, which the clamp raises to 0.
		levelRating=(int)Mathf.Floor((ScoreManager.GetScore()-pointsToWin)/(pointsToWin/5f));
		levelRating=Mathf.Clamp(levelRating, 0, 5);
		base.SetLevelRating(_win);
	}
	
	private IEnumerator TargetsSpawnCor() {
        while (timeLeft > 0) {
            if (spawnCooldown>0.5f) {
                spawnedTargetsCount=SearchableCharacter.CountSearchableCharacters(-777, true);
                if (spawnedTargetsCount<maxTargetsCount) {
                    SpawnTarget(respawnPositions[currentSpawnPosNum].transform.position);
                    currentSpawnPosNum++;
                    if (currentSpawnPosNum >= spawnPosCount) {
                        currentSpawnPosNum=0;
                    }
                }
                spawnCooldown=0;
            }
            if (timerCoolDown > 0.5f) {
                timerCoolDown = 0;
                minutesLeft=Mathf.Floor(timeLeft/60);
                // Example: 125.7 s left shows "2:06", because the {1:00} format rounds the
                // seconds. Clamping at 59 stops 59.6 s from showing as "60".
                secondsLeft = (timeLeft%60);
                
                if (secondsLeft>59) { secondsLeft=59;}
                if (minutesLeft<0) { minutesLeft=0;
                  secondsLeft=0;}
                  
                timerText.text = string.Format("{0:0}:{1:00}",minutesLeft, secondsLeft);
            }
            timerCoolDown+= Time.deltaTime;
            timeLeft -= Time.deltaTime;
            spawnCooldown+=Time.deltaTime;
			yield return null;
        }
        // Winning needs strictly more than pointsToWin. Equal scores lose.
        SendGameOverPRC((ScoreManager.GetScore()>pointsToWin),0);
        StartCoroutine(DestroyAllActorsCor(-777));
		yield break;
	}
	public void SpawnTarget(Vector3 spawnPos){
        if (!PhotonNetwork.isMasterClient) { return; }

        spawnedEnemy = PhotonNetwork.InstantiateSceneObject(targetPrefab.name, spawnPos, Quaternion.identity, 0, null);

        networkAgent=spawnedEnemy.GetComponent<NetworkAgent>();
        if (networkAgent!=null) {
            // The -777 ids mark targets for the count in the spawn loop and for the cleanup at the
            // end.
            networkAgent.SetCharacter(-777, -777, 0);
        }
	}

	protected override void FindElements() {
		base.FindElements();
        pointsToWin = missionData.pointsToWin;
        respawnPositions=GameObject.FindGameObjectsWithTag("Respawn");
        spawnPosCount=respawnPositions.Length;
        if (respawnPositions!=null) {
            Vector3 teamBposition = (GameObject.Find("PlayerSpawnPosPVE").transform.position);
            for (int i=0; i<spawnPosCount; i++) {
                Vector3 lookPos = teamBposition-respawnPositions[i].transform.position;
                lookPos.y = 0;
                Quaternion rotation = Quaternion.LookRotation(lookPos);
                respawnPositions[i].transform.rotation = rotation;
            }
        }
	}

	
}
