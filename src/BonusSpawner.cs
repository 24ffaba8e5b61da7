/*
 * Chooses which bonus prefabs to drop. GetBonusPack first rolls against overallDropChance and
 * returns null for no drop; otherwise it makes bonusDropCount weighted picks from bonusPrefabs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BonusPrefab
{
    public GameObject bp;
    /// <summary>
    /// Relative weight, not a percentage.
    /// </summary>
    public int dropChance;
}

public class BonusSpawner : MonoBehaviour
{
    public float overallDropChance;
    public int bonusDropCount;

    public List<BonusPrefab> bonusPrefabs = new List<BonusPrefab>();

    private int totalDropChance;
    private int dropPointer;
    private int dropCounter;

    private List<GameObject> bonusPack = new List<GameObject>();

    private void OnEnable()
    {
        // Lifts the spawner one unit each time it is enabled.
        Vector3 newPos = new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z);
        transform.position = newPos;
    }

    public List<GameObject> GetBonusPack()
    {
        if(Random.Range(0f,100f) > overallDropChance)
        {
            return null;
        }

        bonusPack.Clear();
        totalDropChance = 0;
        foreach(BonusPrefab bp in bonusPrefabs)
        {
            totalDropChance +=  bp.dropChance;
        }

        for(int i = 0; i < bonusDropCount; i++)
        {
            dropCounter = 0;
            // The pointer falls in 1..total. With weights 50, 30 and 20, a pointer of 65 passes
            // 50, stops at 80 and picks the second prefab.
            dropPointer = Random.Range(0, totalDropChance) + 1;

            for (int j = 0; j < bonusPrefabs.Count; j++)
            {
                dropCounter += bonusPrefabs[j].dropChance;
                if(dropPointer <= dropCounter)
                {
                    bonusPack.Add(bonusPrefabs[j].bp);
                    break;
                }
            }
        }
        // The same list is returned each time, emptied first, so it holds only this call's drops.
        return bonusPack;
    }

}
