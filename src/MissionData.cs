using UnityEngine;

/// <summary>
/// Data asset for one mission: its mode, scene, unlock chain, reward and the numbers the spawners
/// and directors start from.
/// </summary>
public class MissionData : ScriptableObject
{
    public int id;
    public string missionName;

    [Space(10)]
    public PlayerSpawner.GameMode gameMode;
    public SceneData sceneData;

    [Space(10)]
    public bool availableOnStart;
    /// <summary>
    /// Finishing that mission unlocks this one.
    /// </summary>
    public MissionData availableAfterMission;

    [Space(10)]
    public int currencyReward;

    [Space(10)]
    public int startEnemyCount;
    public int startEnemyPower;
    public int startEnemyTier;
    public int maxWaveNum;
    public int bossWaveEvery;

    [Space(10)]
    public int pointsToWin;
    public float maxGameTime;

    /// <summary>
    /// The stars are saved under this key and the unlock flag under this key + "unl".
    /// </summary>
    public string GetPlayerPrefsKey()
    {
        return "m" + id;
    }
}
