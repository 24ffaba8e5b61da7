/*
 * Looks up item prices in fixed semicolon-separated tables, one per item category, indexed by item
 * id. The tables are split into arrays on the first CheckPrice call, and every later call reuses
 * those arrays.
 */
using UnityEngine;

public class PriceChecker : MonoBehaviour
{
    static string pricesWeapons = "0;2;5;7;10;15;15;25;25;50;25;25;25;0;0;0;0;0;0;0;0;5;7;10;15;7;15;25;25;50;0;7;10;7;25;10;25;25;50;15;15";
    static string pricesPlayerModel = "0;0;10;10;7;10;15;15;7;10;15;15";
    static string pricesSuppotDrone = "0;5;5;5;10;10;15;20;20;15;25;25;20;15;15;7";
    static string pricesMaterial = "0;10;10;10;10;10;10;10;10;10;10;10;10;10;10;10;10;10;10;10;10;25;25;25;25;25;50;50;50;50;50;50;50;50;50;50;50";

    static string[] pricesWeaponsArr;
    static string[] pricesPlayerModelArr;
    static string[] pricesSuppotDroneArr;
    static string[] pricesMaterialArr;

    static bool initialized;

    static void Initialize()
    {
        char delim = ';';
        pricesWeaponsArr = pricesWeapons.Split(delim);
        pricesPlayerModelArr = pricesPlayerModel.Split(delim);
        pricesSuppotDroneArr = pricesSuppotDrone.Split(delim);
        pricesMaterialArr = pricesMaterial.Split(delim);

        initialized = true;
    }

    public static int CheckPrice(ArmoryManager.ItemType itemType, int itemId, int price)
    {

        // The split happens only once. The flag keeps later calls from splitting again.
        if (!initialized)
        {
            Initialize();
        }


        // Primary, Secondary and Special weapons share one table, so their ids index the same
        // list. For example, itemId 4 reads the fifth weapon entry, "10", and returns 10.
        if (itemType == ArmoryManager.ItemType.Primary || itemType == ArmoryManager.ItemType.Secondary || itemType == ArmoryManager.ItemType.Special)
        {
            return int.Parse(pricesWeaponsArr[itemId]);
        }
        else if (itemType == ArmoryManager.ItemType.PlayerModel)
        {
            return int.Parse(pricesPlayerModelArr[itemId]);
        }
        else if (itemType == ArmoryManager.ItemType.SuppotDrone)
        {
            return int.Parse(pricesSuppotDroneArr[itemId]);
        }
        else
        {
            // Any other item type falls through to the material table. An id outside a table's
            // range throws IndexOutOfRangeException.
            return int.Parse(pricesMaterialArr[itemId]);
        }
    }
}
