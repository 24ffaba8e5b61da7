/*
 * Holds one item's designer-set data as a ScriptableObject asset: combat stats, shop price,
 * display name, text and sprite, prefab, and its mod stats.
 */
using UnityEngine;

public class ItemData : ScriptableObject
{
    public float distance = 25f;
    public bool test = true;

    public string itemName;
    public int id;
    public float damage;
    public float fireRate;
    public Vector2 recoil;
    public float heat;
    public float weight;
    public float armor;
    public float speed;
    public int price;
    public string product;
    public Sprite image;
    public string description;
    public GameObject prefab;

    public ModStatsModel[] customMaterials;
}
