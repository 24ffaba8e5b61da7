/*
 * Keeps each player's unlock and customization state for weapons, characters, drones, vehicles,
 * abilities and grenades as lists of data models, reached through a lazily created singleton and
 * static wrappers. Loading builds default lists in code and reads saved JSON from PlayerPrefs or
 * from a '|'-separated cloud string. It merges saved and default entries position by position and
 * then writes every type straight back. Before saving, the mtd arrays of weapons, drones,
 * characters and vehicles are shrunk to the indices holding a value above 1, and loading expands
 * them again against the default arrays. Unlock calls find an item by id, note its list position
 * in lastArrayIndex, write the changed model back at that position and save that item type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour, so the singleton can live on a prefab instance that is kept across scene loads.
/// </summary>
public class ItemUnlocksData : MonoBehaviour
{
    
    /// <summary>
    /// Cached singleton. The instance getter fills it, either from an object already in the scene
    /// or from the instantiated prefab.
    /// </summary>
    private static ItemUnlocksData _instance;

    /// <summary>
    /// Scratch models shared by the merge, compression and unlock methods. Each method assigns them
    /// before it reads them, so they pass nothing between calls.
    /// </summary>
    WeaponDataModel baseWeaponDataModel;
    WeaponDataModel tempWeaponDataModel;

    CharacterDataModel baseCharacterDataModel;
    CharacterDataModel tempCharacterDataModel;

    DroneDataModel baseDroneDataModel;
    DroneDataModel tempDroneDataModel;

    VehicleDataModel baseVehicleDataModel;
    VehicleDataModel tempVehicleDataModel;

    AbilityDataModel baseAbilityDataModel;
    AbilityDataModel tempAbilityDataModel;

    GrenadeDataModel baseGrenadeDataModel;
    GrenadeDataModel tempGrenadeDataModel;

    /// <summary>
    /// The live lists read by the Get methods and changed by the unlock methods; InstanceLoadData
    /// replaces each one with its merged result. Each paired temp list holds the compressed copy
    /// built by a Compress method, and that method clears and refills it on every call.
    /// </summary>
    public List<WeaponDataModel> weaponDataList = new List<WeaponDataModel>();
    public List<WeaponDataModel> tempWeaponDataList = new List<WeaponDataModel>();

    public List<CharacterDataModel> characterDataList = new List<CharacterDataModel>();
    public List<CharacterDataModel> tempCharacterDataList = new List<CharacterDataModel>();

    public List<DroneDataModel> droneDataList = new List<DroneDataModel>();
    public List<DroneDataModel> tempDroneDataList = new List<DroneDataModel>();

    public List<VehicleDataModel> vehicleDataList = new List<VehicleDataModel>();
    public List<VehicleDataModel> tempVehicleDataList = new List<VehicleDataModel>();

    public List<AbilityDataModel> abilityDataList = new List<AbilityDataModel>();
    public List<AbilityDataModel> tempAbilityDataList = new List<AbilityDataModel>();

    public List<GrenadeDataModel> grenadeDataList = new List<GrenadeDataModel>();
    public List<GrenadeDataModel> tempGrenadeDataList = new List<GrenadeDataModel>();

    /// <summary>
    /// Wrapper objects handed to JsonUtility, which serializes an object but not a bare list. Each
    /// save builds a new one.
    /// </summary>
    WeaponListContainer weaponListContainer;
    DroneListContainer droneListContainer;
    CharacterListContainer characterListContainer;
    VehicleListContainer vehicleListContainer;
    AbilityListContainer abilityListContainer;
    GrenadeListContainer grenadeListContainer;

    /// <summary>
    /// Lists used only during a load. The base list starts as the defaults built in code on a local
    /// load, or as the current live list on a cloud load. Merged entries are written into it, and
    /// it then becomes the live list.
    /// </summary>
    List<WeaponDataModel> baseDataWeaponsList = new List<WeaponDataModel>();
    List<WeaponDataModel> savedDataWeaponsList = new List<WeaponDataModel>();

    List<DroneDataModel> baseDataDroneList = new List<DroneDataModel>();
    List<DroneDataModel> savedDataDroneList = new List<DroneDataModel>();

    List<CharacterDataModel> baseDataCharacterList = new List<CharacterDataModel>();
    List<CharacterDataModel> savedDataCharacterList = new List<CharacterDataModel>();

    List<VehicleDataModel> baseDataVehicleList = new List<VehicleDataModel>();
    List<VehicleDataModel> savedDataVehicleList = new List<VehicleDataModel>();

    List<AbilityDataModel> baseDataAbilityList = new List<AbilityDataModel>();
    List<AbilityDataModel> savedDataAbilityList = new List<AbilityDataModel>();

    List<GrenadeDataModel> baseDataGrenadeList = new List<GrenadeDataModel>();
    List<GrenadeDataModel> savedDataGrenadeList = new List<GrenadeDataModel>();

    /// <summary>
    /// The PlayerPrefs key and the serialized text for the save in progress. InstanceSaveData
    /// reuses their previous values when no case of its switch matches.
    /// </summary>
    string key;

    string cloudData;
    /// <summary>
    /// Per-type JSON segments set by ReadCloudData. A null segment makes the matching loader fall
    /// back to PlayerPrefs.
    /// </summary>
    string wpCloudData;
    string drCloudData;
    string chCloudData;
    string vhCloudData;
    string abCloudData;
    string grCloudData;

    int[] tempArr;

    /// <summary>
    /// Scratch values for CombineArrays: the saved slot value and the default slot value.
    /// </summary>
    private int valNew,valBase;

    string json;

    /// <summary>
    /// Position of the item found by the last successful Get*DataInstance call, whatever its type.
    /// The unlock methods write back through it, so no other lookup may run between a Get call and
    /// its write-back. Starts at -1.
    /// </summary>
    int lastArrayIndex = -1;

    /// <summary>
    /// Scratch for the Compress methods. tempList is created in InstanceLoadData, so that method
    /// has to run before any compression. The instance getter runs it when it creates the object
    /// from the prefab.
    /// </summary>
    int[] tempArray;
    List<int> tempList;

    bool correctedDataReadFromPP = false;
    bool correctedDataReadFromCloud = false;

    /// <summary>
    /// Merges saved state into a base list for each item type and then saves every type to
    /// PlayerPrefs. On a local load the base is the code defaults and saved data comes from
    /// PlayerPrefs, so saved unl and selection values are kept and only the mod arrays are merged
    /// with the defaults. On a cloud load the base is the current live list and saved data comes
    /// from the cloud segments. There unl takes the larger of the two values unless the base value
    /// is 0, and the selection fields keep their base values. A type with no saved data keeps its
    /// base list as it is.
    /// </summary>
    public void InstanceLoadData(bool _fromCloud, string _cloudData)
    {
        // Created here because the Compress methods need it, and LoadSavedWeaponList calls one of
        // them during this load.
        tempList = new List<int>();

        Debug.Log("Loading data. From cloud? " + _fromCloud);
        if (!_fromCloud)
        {
            // Passing null makes each loader read its PlayerPrefs key; the loader returns null
            // when that key is missing.
            baseDataWeaponsList = CreateEmptyWeaponList();
            savedDataWeaponsList = LoadSavedWeaponList(null);

            baseDataDroneList = CreateEmptyDronesList();
            savedDataDroneList = LoadSavedDronesList(null);

            baseDataCharacterList = CreateEmptyCharacterList();
            savedDataCharacterList = LoadSavedCharacterList(null);

            baseDataVehicleList = CreateEmptyVehiclesList();
            savedDataVehicleList = LoadSavedVehiclesList(null);

            baseDataAbilityList = CreateEmptyAbilitiesList();
            savedDataAbilityList = LoadSavedAbilitiesList(null);

            baseDataGrenadeList = CreateEmptyGrenadeList();
            savedDataGrenadeList = LoadSavedGrenadeList(null);

        }
        else
        {
            

            // Splits the cloud string into per-type segments first. A type missing from the string
            // gets a null segment, and its loader then reads PlayerPrefs instead.
            ReadCloudData(_cloudData);

            // Here the base is the live list itself, so the merge below overwrites live entries in
            // place.
            baseDataWeaponsList = weaponDataList;
            savedDataWeaponsList = LoadSavedWeaponList(wpCloudData);

            baseDataDroneList = droneDataList;
            savedDataDroneList = LoadSavedDronesList(drCloudData);

            baseDataCharacterList = characterDataList;
            savedDataCharacterList = LoadSavedCharacterList(chCloudData);

            baseDataVehicleList = vehicleDataList;
            savedDataVehicleList = LoadSavedVehiclesList(vhCloudData);

            baseDataAbilityList = abilityDataList;
            savedDataAbilityList = LoadSavedAbilitiesList(abCloudData);

            baseDataGrenadeList = grenadeDataList;
            savedDataGrenadeList = LoadSavedGrenadeList(grCloudData);

        }

        // The saved list is walked by position, so index i must map to the same item in both
        // lists; saved entries past the base list (from a newer version) are dropped.
        if (savedDataWeaponsList != null)
        {

            // The weapon loop is bounded only by the saved count. LoadSavedWeaponList returns a
            // list as long as CreateEmptyWeaponList's output, which matches the base list on a
            // local load.
            for (int i = 0; i < savedDataWeaponsList.Count; i++)
            {
                tempWeaponDataModel = savedDataWeaponsList[i];
                baseWeaponDataModel = baseDataWeaponsList[i];

                if (_fromCloud)
                {
                    // Cloud unlock rule, worked through: base 1 and saved 2 give 2; base 2 and
                    // saved 1 give 2; base 0 and saved 2 give 0, because a 0 in the base always
                    // wins.
                    if (baseWeaponDataModel.unl > tempWeaponDataModel.unl)
                    {
                        tempWeaponDataModel.unl = baseWeaponDataModel.unl;
                    }
                    if (baseWeaponDataModel.unl == 0)
                    {
                        tempWeaponDataModel.unl = 0;
                    }

                    // On a cloud load the selections come from the base, which is the live list
                    // here, so the current choices survive and the cloud data only adds unlock
                    // progress.
                    tempWeaponDataModel.ba = baseWeaponDataModel.ba;
                    tempWeaponDataModel.ls = baseWeaponDataModel.ls;
                    tempWeaponDataModel.ts = baseWeaponDataModel.ts;
                    tempWeaponDataModel.aa = baseWeaponDataModel.aa;
                    tempWeaponDataModel.mt = baseWeaponDataModel.mt;
                }

                // The mod arrays are merged on both paths. Each base array is changed in place and
                // returned, so its length and its zero slots decide the result.
                tempWeaponDataModel.bad = CombineArrays(tempWeaponDataModel.bad, baseWeaponDataModel.bad);
                tempWeaponDataModel.lsd = CombineArrays(tempWeaponDataModel.lsd, baseWeaponDataModel.lsd);
                tempWeaponDataModel.tsd = CombineArrays(tempWeaponDataModel.tsd, baseWeaponDataModel.tsd);
                tempWeaponDataModel.aad = CombineArrays(tempWeaponDataModel.aad, baseWeaponDataModel.aad);

                // mtd arrives from the saved JSON compressed into a list of indices, so it is
                // expanded against the full base array instead of being combined slot by slot.
                tempWeaponDataModel.mtd = DecompressArray(tempWeaponDataModel.mtd, baseWeaponDataModel.mtd);

                // Stores the merged model at the base position; the base list then becomes the
                // live list.
                baseDataWeaponsList[i] = tempWeaponDataModel;
            }
        }

        // Runs even when nothing was saved, so a first local run ends with the code defaults as
        // live data.
        weaponDataList = baseDataWeaponsList;

        if (savedDataDroneList != null)
        {
            // Both counts bound this loop: saved entries beyond the defaults are dropped, and
            // defaults beyond the saved count keep their base values.
            for (int i = 0; i < savedDataDroneList.Count && i < baseDataDroneList.Count; i++)
            {
                tempDroneDataModel = savedDataDroneList[i];
                baseDroneDataModel = baseDataDroneList[i];

                // Drones, characters and vehicles follow the weapon unl rule, take only mt from
                // the base on a cloud load, and merge only mtd.
                if (_fromCloud)
                {
                    if (baseDroneDataModel.unl > tempDroneDataModel.unl)
                    {
                        tempDroneDataModel.unl = baseDroneDataModel.unl;
                    }
                    if (baseDroneDataModel.unl == 0)
                    {
                        tempDroneDataModel.unl = 0;
                    }

                    tempDroneDataModel.mt = baseDroneDataModel.mt;
                }

                tempDroneDataModel.mtd = DecompressArray(tempDroneDataModel.mtd, baseDroneDataModel.mtd);

                baseDataDroneList[i] = tempDroneDataModel;
            }
        }

        droneDataList = baseDataDroneList;


        if (savedDataCharacterList != null)
        {
            // Same pairing by position as the drone loop: a saved entry is matched to whatever
            // default sits at its index, not to its id.
            for (int i = 0; i < savedDataCharacterList.Count && i < baseDataCharacterList.Count; i++)
            {
                tempCharacterDataModel = savedDataCharacterList[i];
                baseCharacterDataModel = baseDataCharacterList[i];

                if (_fromCloud)
                {
                    if (baseCharacterDataModel.unl > tempCharacterDataModel.unl)
                    {
                        tempCharacterDataModel.unl = baseCharacterDataModel.unl;
                    }
                    if (baseCharacterDataModel.unl == 0)
                    {
                        tempCharacterDataModel.unl = 0;
                    }

                    tempCharacterDataModel.mt = baseCharacterDataModel.mt;
                }

                tempCharacterDataModel.mtd = DecompressArray(tempCharacterDataModel.mtd, baseCharacterDataModel.mtd);

                baseDataCharacterList[i] = tempCharacterDataModel;
            }
        }

        characterDataList = baseDataCharacterList;

        if (savedDataVehicleList != null)
        {
            // Vehicles merge exactly as drones and characters do.
            for (int i = 0; i < savedDataVehicleList.Count && i < baseDataVehicleList.Count; i++)
            {
                tempVehicleDataModel = savedDataVehicleList[i];
                baseVehicleDataModel = baseDataVehicleList[i];

                if (_fromCloud)
                {
                    if (baseVehicleDataModel.unl > tempVehicleDataModel.unl)
                    {
                        tempVehicleDataModel.unl = baseVehicleDataModel.unl;
                    }
                    if (baseVehicleDataModel.unl == 0)
                    {
                        tempVehicleDataModel.unl = 0;
                    }

                    tempVehicleDataModel.mt = baseVehicleDataModel.mt;
                }

                tempVehicleDataModel.mtd = DecompressArray(tempVehicleDataModel.mtd, baseVehicleDataModel.mtd);

                baseDataVehicleList[i] = tempVehicleDataModel;
            }
        }

        vehicleDataList = baseDataVehicleList;


        // Abilities have no mod arrays, so only unl is merged, and only on a cloud load. A local
        // load keeps each saved entry as it was stored.
        if (savedDataAbilityList != null)
        {
            for (int i = 0; i < savedDataAbilityList.Count && i < baseDataAbilityList.Count; i++)
            {
                tempAbilityDataModel = savedDataAbilityList[i];
                baseAbilityDataModel = baseDataAbilityList[i];

                if (_fromCloud)
                {
                    if (baseAbilityDataModel.unl > tempAbilityDataModel.unl)
                    {
                        tempAbilityDataModel.unl = baseAbilityDataModel.unl;
                    }
                    if (baseAbilityDataModel.unl == 0)
                    {
                        tempAbilityDataModel.unl = 0;
                    }
                }

                baseDataAbilityList[i] = tempAbilityDataModel;
            }
        }

        abilityDataList = baseDataAbilityList;

        // Grenades merge exactly as abilities do.
        if (savedDataGrenadeList != null)
        {
            for (int i = 0; i < savedDataGrenadeList.Count && i < baseDataGrenadeList.Count; i++)
            {
                tempGrenadeDataModel = savedDataGrenadeList[i];
                baseGrenadeDataModel = baseDataGrenadeList[i];

                if (_fromCloud)
                {
                    if (baseGrenadeDataModel.unl > tempGrenadeDataModel.unl)
                    {
                        tempGrenadeDataModel.unl = baseGrenadeDataModel.unl;
                    }
                    if (baseGrenadeDataModel.unl == 0)
                    {
                        tempGrenadeDataModel.unl = 0;
                    }
                }

                baseDataGrenadeList[i] = tempGrenadeDataModel;
            }
        }

        grenadeDataList = baseDataGrenadeList;

        // Saving right after the merge writes the merged and re-compressed lists to PlayerPrefs,
        // so the next local load starts from them.
        InstanceSaveDataAll();
    }

    /// <summary>
    /// Merges a saved mod array into the default array slot by slot and returns the default array,
    /// changed in place. A slot is raised to the saved value only when the default slot is nonzero
    /// and the saved value is larger. A 0 default slot never changes, and saved slots past the
    /// default length are ignored. Example: saved {2,2,2} with default {2,0} gives {2,0}; saved {2}
    /// with default {1,1} gives {2,1}.
    /// </summary>
    int[] CombineArrays(int[] _newArray, int[] _baseArray)
    {
        
        for (int i = 0; i < _baseArray.Length; i++)
        {

            valBase = _baseArray[i];
            // A missing saved slot takes the base value, which can never pass the greater-than
            // test below, so that slot is left as it is.
            if (i >= _newArray.Length)
            {
                valNew = valBase;
            }
            else
            {
                valNew = _newArray[i];
            }

            if (valBase != 0)
            {
                if (valNew > valBase)
                {

                    //upgrade of an item
                    _baseArray[i] = valNew;
                }
            }

        }
        
        return _baseArray;
    }

    /// <summary>
    /// Expands a compressed mtd, the list of indices that held a value above 1 when saved, onto the
    /// full default array, in place, and returns it. Each listed index inside the array is set to 2
    /// unless its default slot is 0. Indices past the end are skipped. Example: saved {0,2} with
    /// default {2,1,1,0} gives {2,1,2,0}; saved {3} with the same default changes nothing, because
    /// slot 3 is 0.
    /// </summary>
    int[] DecompressArray(int[] _newArr, int[] _baseArr)
    {
        // An empty compressed array means no slot above 1 was saved, so the default array is
        // returned as it is.
        if (_newArr.Length == 0)
        {
            return _baseArr;
        }

        foreach (int i in _newArr)
        {
            if (i <= _baseArr.Length - 1)
            {
                if (_baseArr[i] != 0)
                {
                    _baseArr[i] = 2;
                }
            }

        }

        return _baseArr;
    }

    #region Data Compression


    /// <summary>
    /// For each model in _data, assigns an mtd holding only the indices whose value is above 1, and
    /// collects the models into tempWeaponDataList, which is cleared first and then returned.
    /// Example: {2,1,2,0} becomes {0,2}, and an array of only 0s and 1s becomes empty. The returned
    /// list is the field itself, so a caller that keeps it must copy it before the next
    /// compression.
    /// </summary>
    public List<WeaponDataModel> CompressWeaponData(List<WeaponDataModel> _data)
    {

        tempWeaponDataList.Clear();
        for (int j = 0; j < _data.Count; j++)
        {
            tempWeaponDataModel = _data[j];
            tempArray = tempWeaponDataModel.mtd;
            // tempList is shared by the four Compress methods and is reset for each model. It must
            // already exist, which InstanceLoadData ensures.
            tempList.Clear();
            for (int i = 0; i < tempArray.Length; i++)
            {
                if (tempArray[i] > 1)
                {
                    tempList.Add(i);
                }
            }

            tempWeaponDataModel.mtd = tempList.ToArray();
            tempWeaponDataList.Add(tempWeaponDataModel);
        }

        return tempWeaponDataList;
    }

    /// <summary>
    /// Same compression as CompressWeaponData, over drones, filling tempDroneDataList.
    /// </summary>
    public List<DroneDataModel> CompressDroneData(List<DroneDataModel> _data)
    {

        tempDroneDataList.Clear();
        for (int j = 0; j < _data.Count; j++)
        {
            tempDroneDataModel = _data[j];
            tempArray = tempDroneDataModel.mtd;
            tempList.Clear();
            for (int i = 0; i < tempArray.Length; i++)
            {
                if (tempArray[i] > 1)
                {
                    tempList.Add(i);
                }
            }

            tempDroneDataModel.mtd = tempList.ToArray();
            tempDroneDataList.Add(tempDroneDataModel);
        }

        return tempDroneDataList;
    }

    /// <summary>
    /// Same compression, over characters, filling tempCharacterDataList.
    /// </summary>
    public List<CharacterDataModel> CompressCharacterData(List<CharacterDataModel> _data)
    {

        tempCharacterDataList.Clear();
        for (int j = 0; j < _data.Count; j++)
        {
            tempCharacterDataModel = _data[j];
            tempArray = tempCharacterDataModel.mtd;
            tempList.Clear();
            for (int i = 0; i < tempArray.Length; i++)
            {
                if (tempArray[i] > 1)
                {
                    tempList.Add(i);
                }
            }

            tempCharacterDataModel.mtd = tempList.ToArray();
            tempCharacterDataList.Add(tempCharacterDataModel);
        }

        return tempCharacterDataList;
    }

    /// <summary>
    /// Same compression, over vehicles. Abilities and grenades have no Compress method and are
    /// saved as they are.
    /// </summary>
    public List<VehicleDataModel> CompressVehicleData(List<VehicleDataModel> _data)
    {

        tempVehicleDataList.Clear();
        for (int j = 0; j < _data.Count; j++)
        {
            tempVehicleDataModel = _data[j];
            tempArray = tempVehicleDataModel.mtd;
            tempList.Clear();
            for (int i = 0; i < tempArray.Length; i++)
            {
                if (tempArray[i] > 1)
                {
                    tempList.Add(i);
                }
            }

            tempVehicleDataModel.mtd = tempList.ToArray();
            tempVehicleDataList.Add(tempVehicleDataModel);
        }

        return tempVehicleDataList;
    }


    #endregion


    /// <summary>
    /// Chooses which list an unlock or save works on. None matches no case in the switch
    /// statements.
    /// </summary>
    public enum ItemType
    {
        Weapon,
        Character,
        Drone,
        Vehicle,
        SpecialAbility,
        Grenade,
        None
    }

    /// <summary>
    /// Only WeaponBarrelAttachment, WeaponLaserSight, WeaponTargetingSystem, WeaponAmmoType,
    /// WeaponMaterial, CharacterMaterial, DroneMaterial and VehicleMaterial change data in
    /// UnlockModInstance. The other values pass through and only trigger a save.
    /// </summary>
    public enum ModType
    {
        WeaponBarrelAttachment,
        WeaponLaserSight,
        WeaponTargetingSystem,
        WeaponAmmoType,
        WeaponMaterial,
        WeaponPlaceHolder1,
        WeaponPlaceHolder2,
        CharacterMaterial,
        CharacterPlaceHolder1,
        CharacterPlaceHolder2,
        DroneMaterial,
        DronePlaceHolder1,
        DronePlaceHolder2,
        VehicleMaterial,
        VehiclePlaceHolder1,
        VehiclePlaceHolder2
    }



    /// <summary>
    /// Serializes one item type's live list into its PlayerPrefs key and flushes it to disk.
    /// Weapons, characters, drones and vehicles are compressed first; abilities and grenades are
    /// written as they are. With ItemType.None no case runs, and key and json keep the values from
    /// the previous save, which are then written again.
    /// </summary>
    public void InstanceSaveData(ItemType _itemType, bool _saveToCloud)
    {

        switch (_itemType)
        {
            case ItemType.Weapon:
                // CompressWeaponData returns tempWeaponDataList itself, so this assignment keeps
                // the same list.
                tempWeaponDataList = CompressWeaponData(weaponDataList);
                weaponListContainer = new WeaponListContainer(tempWeaponDataList);

                json = JsonUtility.ToJson(weaponListContainer);
                key = wpPPKey;
                break;
            case ItemType.Character:
                tempCharacterDataList = CompressCharacterData(characterDataList);
                characterListContainer = new CharacterListContainer(tempCharacterDataList);
                json = JsonUtility.ToJson(characterListContainer);
                key = chPPkey;
                break;
            case ItemType.Drone:
                tempDroneDataList = CompressDroneData(droneDataList);
                droneListContainer = new DroneListContainer(tempDroneDataList);
                json = JsonUtility.ToJson(droneListContainer);
                key = drPPKey;
                break;
            case ItemType.Vehicle:
                tempVehicleDataList = CompressVehicleData(vehicleDataList);
                vehicleListContainer = new VehicleListContainer(tempVehicleDataList);
                json = JsonUtility.ToJson(vehicleListContainer);
                key = vhPPKey;
                break;
            case ItemType.SpecialAbility:
                abilityListContainer = new AbilityListContainer(abilityDataList);
                json = JsonUtility.ToJson(abilityListContainer);
                key = abPPKey;
                break;
            case ItemType.Grenade:
                grenadeListContainer = new GrenadeListContainer(grenadeDataList);
                json = JsonUtility.ToJson(grenadeListContainer);
                key = grPPKey;
                break;
        }

        PlayerPrefs.SetString(key, json);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes all six types with the same steps per type as InstanceSaveData, then calls
    /// PlayerPrefs.Save once, so all six keys are flushed together.
    /// </summary>
    public void InstanceSaveDataAll()
    {
        tempWeaponDataList = CompressWeaponData(weaponDataList);
        weaponListContainer = new WeaponListContainer(tempWeaponDataList);
        json = JsonUtility.ToJson(weaponListContainer);
        key = wpPPKey;

        PlayerPrefs.SetString(key, json);

        tempCharacterDataList = CompressCharacterData(characterDataList);
        characterListContainer = new CharacterListContainer(tempCharacterDataList);
        json = JsonUtility.ToJson(characterListContainer);
        key = chPPkey;

        PlayerPrefs.SetString(key, json);

        tempDroneDataList = CompressDroneData(droneDataList);
        droneListContainer = new DroneListContainer(tempDroneDataList);
        json = JsonUtility.ToJson(droneListContainer);
        key = drPPKey;

        PlayerPrefs.SetString(key, json);

        tempVehicleDataList = CompressVehicleData(vehicleDataList);
        vehicleListContainer = new VehicleListContainer(tempVehicleDataList);
        json = JsonUtility.ToJson(vehicleListContainer);
        key = vhPPKey;

        PlayerPrefs.SetString(key, json);

        abilityListContainer = new AbilityListContainer(abilityDataList);
        json = JsonUtility.ToJson(abilityListContainer);
        key = abPPKey;

        PlayerPrefs.SetString(key, json);

        grenadeListContainer = new GrenadeListContainer(grenadeDataList);
        json = JsonUtility.ToJson(grenadeListContainer);
        key = grPPKey;

        PlayerPrefs.SetString(key, json);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each of these parses JSON written by the save methods from the matching container type and
    /// returns its dataList. Weapon, character, drone and vehicle entries therefore come back with
    /// compressed mtd arrays.
    /// </summary>
    List<WeaponDataModel> WeaponDataDeserializeFromJson(string json)
    {
        return JsonUtility.FromJson<WeaponListContainer>(json).dataList;
    }

    List<CharacterDataModel> CharacterDataDeserializeFromJson(string json)
    {
        return JsonUtility.FromJson<CharacterListContainer>(json).dataList;
    }

    List<DroneDataModel> DroneDataDeserializeFromJson(string json)
    {
        return JsonUtility.FromJson<DroneListContainer>(json).dataList;
    }

    List<VehicleDataModel> VehicleDataDeserializeFromJson(string json)
    {
        return JsonUtility.FromJson<VehicleListContainer>(json).dataList;
    }

    List<AbilityDataModel> AbilityDataDeserializeFromJson(string json)
    {
        return JsonUtility.FromJson<AbilityListContainer>(json).dataList;
    }

    List<GrenadeDataModel> GrenadeDataDeserializeFromJson(string json)
    {
        return JsonUtility.FromJson<GrenadeListContainer>(json).dataList;
    }

    /// <summary>
    /// Linear search by id that records the found position in lastArrayIndex for the unlock
    /// methods. When no entry has the id, it logs an error, returns the first entry and leaves
    /// lastArrayIndex unchanged. On an empty list the [0] access throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public WeaponDataModel GetWeaponDataInstance(int id)
    {
        for (int i = 0; i < weaponDataList.Count; i++)
        {
            if (weaponDataList[i].id == id)
            {
                lastArrayIndex = i;
                return weaponDataList[i];
            }
        }

        Debug.LogError("ID not found in Weapon Data Container: " + id);
        return weaponDataList[0];
    }
    
    /// <summary>
    /// Same search and fallback as GetWeaponDataInstance. The Drone, Vehicle, Ability and Grenade
    /// versions below also share lastArrayIndex.
    /// </summary>
    public CharacterDataModel GetCharacterDataInstance(int id)
    {
        for (int i = 0; i < characterDataList.Count; i++)
        {
            if (characterDataList[i].id == id)
            {
                lastArrayIndex = i;
                return characterDataList[i];
            }
        }
        
        Debug.LogError("ID not found in Character Data Container: " + id);
        return characterDataList[0];
    }

    public DroneDataModel GetDroneDataInstance(int id)
    {
        for (int i = 0; i < droneDataList.Count; i++)
        {
            if (droneDataList[i].id == id)
            {
                lastArrayIndex = i;
                return droneDataList[i];
            }
        }
        
        Debug.LogError("ID not found in Drone Data Container: " + id);
        return droneDataList[0];
    }

    public VehicleDataModel GetVehicleDataInstance(int id)
    {
        for (int i = 0; i < vehicleDataList.Count; i++)
        {
            if (vehicleDataList[i].id == id)
            {
                lastArrayIndex = i;
                return vehicleDataList[i];
            }
        }
        
        Debug.LogError("ID not found in Vehicle Data Container: " + id);
        return vehicleDataList[0];
    }

    public AbilityDataModel GetAbilityDataInstance(int id)
    {
        for (int i = 0; i < abilityDataList.Count; i++)
        {
            if (abilityDataList[i].id == id)
            {
                lastArrayIndex = i;
                return abilityDataList[i];
            }
        }

        Debug.LogError("ID not found in Ability Data Container: " + id);
        return abilityDataList[0];
    }

    public GrenadeDataModel GetGrenadeDataInstance(int id)
    {
        for (int i = 0; i < grenadeDataList.Count; i++)
        {
            if (grenadeDataList[i].id == id)
            {
                lastArrayIndex = i;
                return grenadeDataList[i];
            }
        }

        Debug.LogError("ID not found in Grenade Data Container: " + id);
        return grenadeDataList[0];
    }
    
    /// <summary>
    /// Sets unl to 2 on the item with the given id, writes the model back at lastArrayIndex and
    /// saves only that item type. The Get call has to stay directly before the write-back, because
    /// lastArrayIndex is shared across all types.
    /// </summary>
    public void UnlockItemInstance(ItemType _itemType, int _id)
    {
        switch (_itemType)
        {
            case ItemType.Weapon:
                tempWeaponDataModel = GetWeaponDataInstance(_id);
                tempWeaponDataModel.unl = 2;
                weaponDataList[lastArrayIndex] = tempWeaponDataModel;
                break;
            case ItemType.Character:
                tempCharacterDataModel = GetCharacterDataInstance(_id);
                tempCharacterDataModel.unl = 2;
                characterDataList[lastArrayIndex] = tempCharacterDataModel;
                break;
            case ItemType.Drone:
                tempDroneDataModel = GetDroneDataInstance(_id);
                tempDroneDataModel.unl = 2;
                droneDataList[lastArrayIndex] = tempDroneDataModel;
                break;
            case ItemType.Vehicle:
                tempVehicleDataModel = GetVehicleDataInstance(_id);
                tempVehicleDataModel.unl = 2;
                vehicleDataList[lastArrayIndex] = tempVehicleDataModel;
                break;
            case ItemType.SpecialAbility:
                tempAbilityDataModel = GetAbilityDataInstance(_id);
                tempAbilityDataModel.unl = 2;
                abilityDataList[lastArrayIndex] = tempAbilityDataModel;
                break;
            case ItemType.Grenade:
                tempGrenadeDataModel = GetGrenadeDataInstance(_id);
                tempGrenadeDataModel.unl = 2;
                grenadeDataList[lastArrayIndex] = tempGrenadeDataModel;
                break;
        }

        InstanceSaveData(_itemType, true);
    }

    /// <summary>
    /// Updates one mod of an item. When _modStatus is 3, the mod's slot in the matching array is
    /// set to 2; in every case the selection field for that mod type is set to _modId. Mod types
    /// that don't belong to the item type change nothing but still cause a save, and abilities and
    /// grenades have no branch here. With status 3, _modId has to be a valid index into the chosen
    /// array, or the access throws IndexOutOfRangeException.
    /// </summary>
    public void UnlockModInstance(ItemType _itemType, ModType _modType, int _itemId, int _modId, int _modStatus)
    {
        if (_itemType == ItemType.Weapon)
        {
            tempWeaponDataModel = GetWeaponDataInstance(_itemId);

            // Status 3 marks the slot as 2, the only value compression keeps, and also selects it.
            // Any other status only changes the selection.
            if (_modStatus == 3)
            {
                if (_modType == ModType.WeaponBarrelAttachment)
                {
                    tempWeaponDataModel.bad[_modId] = 2;
                }
                else if (_modType == ModType.WeaponLaserSight)
                {
                    tempWeaponDataModel.lsd[_modId] = 2;
                }
                else if (_modType == ModType.WeaponTargetingSystem)
                {
                    tempWeaponDataModel.tsd[_modId] = 2;
                }
                else if (_modType == ModType.WeaponAmmoType)
                {
                    tempWeaponDataModel.aad[_modId] = 2;
                }
                else if (_modType == ModType.WeaponMaterial)
                {
                    tempWeaponDataModel.mtd[_modId] = 2;
                }
            }

            if (_modType == ModType.WeaponBarrelAttachment)
            {
                tempWeaponDataModel.ba = _modId;
            }
            else if (_modType == ModType.WeaponLaserSight)
            {
                tempWeaponDataModel.ls = _modId;
            }
            else if (_modType == ModType.WeaponTargetingSystem)
            {
                tempWeaponDataModel.ts = _modId;
            }
            else if (_modType == ModType.WeaponAmmoType)
            {
                tempWeaponDataModel.aa = _modId;
            }
            else if (_modType == ModType.WeaponMaterial)
            {
                tempWeaponDataModel.mt = _modId;
            }

            // The write-back uses the lastArrayIndex set by the Get call at the top of this
            // branch.
            weaponDataList[lastArrayIndex] = tempWeaponDataModel;
        }

        else if (_itemType == ItemType.Character)
        {
            // Characters, drones and vehicles only know their material mod; any other mod type
            // leaves the model unchanged.
            tempCharacterDataModel = GetCharacterDataInstance(_itemId);

            if (_modStatus == 3 && (_modType == ModType.CharacterMaterial))
            {
                tempCharacterDataModel.mtd[_modId] = 2;
            }
            if (_modType == ModType.CharacterMaterial)
            {
                tempCharacterDataModel.mt = _modId;
            }
            
            characterDataList[lastArrayIndex] = tempCharacterDataModel;
        }

        else if (_itemType == ItemType.Drone)
        {
            tempDroneDataModel = GetDroneDataInstance(_itemId);

            if (_modStatus == 3 && (_modType == ModType.DroneMaterial))
            {
                tempDroneDataModel.mtd[_modId] = 2;
            }
            if (_modType == ModType.DroneMaterial)
            {
                tempDroneDataModel.mt = _modId;
            }

            droneDataList[lastArrayIndex] = tempDroneDataModel;
        }

        else if (_itemType == ItemType.Vehicle)
        {
            tempVehicleDataModel = GetVehicleDataInstance(_itemId);

            if (_modStatus == 3 && (_modType == ModType.VehicleMaterial))
            {
                tempVehicleDataModel.mtd[_modId] = 2;
            }
            if (_modType == ModType.VehicleMaterial)
            {
                tempVehicleDataModel.mt = _modId;
            }

            vehicleDataList[lastArrayIndex] = tempVehicleDataModel;
        }
        
        // Saves this item type whatever the mod type or status. The second argument is true only
        // for status 3.
        InstanceSaveData(_itemType, (_modStatus == 3) ? true : false);
    }

    /// <summary>
    /// Returns a weapon list as long as the defaults. Each saved entry is placed at the position
    /// equal to its id, and the remaining positions hold defaults with compressed mtd, so they
    /// match saved entries in form. The defaults are copied into a new list because
    /// CompressWeaponData returns its shared tempWeaponDataList. Returns null only when it reads
    /// PlayerPrefs and the key is absent.
    /// </summary>
    List<WeaponDataModel> LoadSavedWeaponList(string _json)
    {

        // A null _json means no cloud segment was given; only then is PlayerPrefs read.
        if (_json == null)
        {
            if (!PlayerPrefs.HasKey(wpPPKey))
            {
                return null;
            }

            _json = PlayerPrefs.GetString(wpPPKey);
        }
        
        //create base list, its mtd compressed as the saved entries' are
        List<WeaponDataModel> tempList = new List<WeaponDataModel>(CompressWeaponData(CreateEmptyWeaponList()));

        //read saved data
        List<WeaponDataModel> loadedDataList = WeaponDataDeserializeFromJson(_json);

        //overwrite base list entries with saved data
        for (int i = 0; i < loadedDataList.Count; i ++)
        {
            // Using the id as the index relies on CreateEmptyWeaponList keeping each id equal to
            // its position. Saved ids at or past the default count are dropped.
            int tempId = loadedDataList[i].id;
            if (tempId < tempList.Count)
            {
                tempList[tempId] = loadedDataList[i];
            }
        }

        return tempList;
    }

    /// <summary>
    /// Unlike the weapon loader, the other loaders return the saved list exactly as stored. Its
    /// length and order are whatever was saved, and InstanceLoadData pairs its entries with the
    /// defaults by position.
    /// </summary>
    List<CharacterDataModel> LoadSavedCharacterList(string _json)
    {
        if (_json == null)
        {
            if (!PlayerPrefs.HasKey(chPPkey))
            {
                return null;
            }

            _json = PlayerPrefs.GetString(chPPkey);
        }
        
        return CharacterDataDeserializeFromJson(_json);
    }

    List<DroneDataModel> LoadSavedDronesList(string _json)
    {
        if (_json == null)
        {
            if (!PlayerPrefs.HasKey(drPPKey))
            {
                return null;
            }

            _json = PlayerPrefs.GetString(drPPKey);
        }

        return DroneDataDeserializeFromJson(_json);
    }

    List<VehicleDataModel> LoadSavedVehiclesList(string _json)
    {
        if (_json == null)
        {
            if (!PlayerPrefs.HasKey(vhPPKey))
            {
                return null;
            }

            _json = PlayerPrefs.GetString(vhPPKey);
        }

        return VehicleDataDeserializeFromJson(_json);
    }

    List<AbilityDataModel> LoadSavedAbilitiesList(string _json)
    {
        if (_json == null)
        {
            if (!PlayerPrefs.HasKey(abPPKey))
            {
                return null;
            }

            _json = PlayerPrefs.GetString(abPPKey);
        }

        return AbilityDataDeserializeFromJson(_json);
    }

    List<GrenadeDataModel> LoadSavedGrenadeList(string _json)
    {
        if (_json == null)
        {
            if (!PlayerPrefs.HasKey(grPPKey))
            {
                return null;
            }

            _json = PlayerPrefs.GetString(grPPKey);
        }

        return GrenadeDataDeserializeFromJson(_json);
    }

    /// <summary>
    /// Builds the default weapon list in code, with a new list and new arrays on every call, so
    /// callers may change them freely. Each entry's id must equal its position, because
    /// LoadSavedWeaponList places saved entries by id.
    /// </summary>
    List<WeaponDataModel> CreateEmptyWeaponList()
    {
        List<WeaponDataModel> tempDataList = new List<WeaponDataModel>();

        tempDataList.Add(new WeaponDataModel(0, 2, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2], 0, new int[7] { 2, 0, 0, 0, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(1, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2], 0, new int[7] { 2, 0, 0, 0, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(2, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2], 0, new int[7] { 2, 0, 0, 0, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        tempDataList.Add(new WeaponDataModel(3, 1, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(4, 1, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        
        tempDataList.Add(new WeaponDataModel(5, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(6, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(7, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(8, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(9, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));

        tempDataList.Add(new WeaponDataModel(10, 2, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2,1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(11, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2,1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        tempDataList.Add(new WeaponDataModel(12, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(13, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(14, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(15, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(16, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(17, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(18, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(19, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));

        tempDataList.Add(new WeaponDataModel(20, 1, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(21, 1, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(22, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(23, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(24, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(25, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));

        tempDataList.Add(new WeaponDataModel(26, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(27, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(28, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(29, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));

        tempDataList.Add(new WeaponDataModel(30, 2, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 0 }, 4, new int[7] { 0, 0, 0, 0, 2, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        tempDataList.Add(new WeaponDataModel(31, 1, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 0 }, 0, new int[2] { 2, 0 }, 4, new int[7] { 0, 0, 0, 0, 2, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        tempDataList.Add(new WeaponDataModel(32, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(33, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(34, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));

        tempDataList.Add(new WeaponDataModel(35, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new WeaponDataModel(36, 1, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[2] { 2, 1 }, 0, new int[7] { 2, 1, 1, 1, 0, 0, 0 }, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        tempDataList.Add(new WeaponDataModel(37, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(38, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));
        tempDataList.Add(new WeaponDataModel(39, 0, 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1], 0, new int[1]));

        List<int> tempList = new List<int>();

        // Validation only: duplicate ids, and ids that are not one more than the previous id, are
        // logged as errors, but the list is returned unchanged.
        for (int i = 0; i < tempDataList.Count; i++)
        {
            int tempId = tempDataList[i].id;

            if (tempList.Contains(tempId))
            {
                Debug.LogError("WARNING! The list " + tempDataList[i].GetType() + " already contains ID: " + tempId);
            }
            else
            {
                tempList.Add(tempId);
            }

            // With the first entry at id 0, this step check is what keeps each id equal to its
            // position.
            if (i > 0)
            {
                if (tempId != tempDataList[i-1].id+1)
                {
                    Debug.LogError("WARNING! wrong id " + tempId);
                    continue;
                }
            }

            tempList.Add(tempId);
        }

        return tempDataList;
    }

    /// <summary>
    /// Default characters. Only duplicate ids are checked here, since characters are matched by
    /// position, not by id, when saved data is merged.
    /// </summary>
    List<CharacterDataModel> CreateEmptyCharacterList()
    {
        List<CharacterDataModel> tempDataList = new List<CharacterDataModel>();

        tempDataList.Add(new CharacterDataModel(0, 2, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new CharacterDataModel(1, 0, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        List<int> tempList = new List<int>();

        for (int i = 0; i < tempDataList.Count; i++)
        {
            int tempId = tempDataList[i].id;

            if (tempList.Contains(tempId))
            {
                Debug.LogError("WARNING! The list " + tempDataList[i].GetType() + " already contains ID: " + tempId);
            }
            else
            {
                tempList.Add(tempId);
            }
        }

        return tempDataList;
    }

    /// <summary>
    /// Default drones, checked for duplicate ids only, for the same reason as characters.
    /// </summary>
    List<DroneDataModel> CreateEmptyDronesList()
    {
        List<DroneDataModel> tempDataList = new List<DroneDataModel>();

        tempDataList.Add(new DroneDataModel(0, 2, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new DroneDataModel(1, 0, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new DroneDataModel(2, 0, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new DroneDataModel(3, 0, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new DroneDataModel(4, 0, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        List<int> tempList = new List<int>();

        for (int i = 0; i < tempDataList.Count; i++)
        {
            int tempId = tempDataList[i].id;

            if (tempList.Contains(tempId))
            {
                Debug.LogError("WARNING! The list " + tempDataList[i].GetType() + " already contains ID: " + tempId);
            }
            else
            {
                tempList.Add(tempId);
            }
        }

        return tempDataList;
    }

    /// <summary>
    /// Default vehicles, checked for duplicate ids only.
    /// </summary>
    List<VehicleDataModel> CreateEmptyVehiclesList()
    {
        List<VehicleDataModel> tempDataList = new List<VehicleDataModel>();

        tempDataList.Add(new VehicleDataModel(0, 2, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));
        tempDataList.Add(new VehicleDataModel(1, 0, 0, new int[19] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }));

        List<int> tempList = new List<int>();

        for (int i = 0; i < tempDataList.Count; i++)
        {
            int tempId = tempDataList[i].id;

            if (tempList.Contains(tempId))
            {
                Debug.LogError("WARNING! The list " + tempDataList[i].GetType() + " already contains ID: " + tempId);
            }
            else
            {
                tempList.Add(tempId);
            }
        }

        return tempDataList;
    }

    /// <summary>
    /// Default abilities, each built from two values. They have no mod arrays, so nothing is
    /// compressed or expanded for them.
    /// </summary>
    List<AbilityDataModel> CreateEmptyAbilitiesList()
    {
        List<AbilityDataModel> tempDataList = new List<AbilityDataModel>();

        tempDataList.Add(new AbilityDataModel(0, 2));
        tempDataList.Add(new AbilityDataModel(1, 0));
        tempDataList.Add(new AbilityDataModel(2, 0));
        tempDataList.Add(new AbilityDataModel(3, 0));

        List<int> tempList = new List<int>();

        for (int i = 0; i < tempDataList.Count; i++)
        {
            int tempId = tempDataList[i].id;

            if (tempList.Contains(tempId))
            {
                Debug.LogError("WARNING! The list " + tempDataList[i].GetType() + " already contains ID: " + tempId);
            }
            else
            {
                tempList.Add(tempId);
            }
        }


        return tempDataList;
    }

    /// <summary>
    /// Default grenades, built like abilities and checked for duplicate ids only.
    /// </summary>
    List<GrenadeDataModel> CreateEmptyGrenadeList()
    {

        List<GrenadeDataModel> tempDataList = new List<GrenadeDataModel>();

        tempDataList.Add(new GrenadeDataModel(0, 2));
        tempDataList.Add(new GrenadeDataModel(1, 1));

        List<int> tempList = new List<int>();

        for (int i = 0; i < tempDataList.Count; i++)
        {
            int tempId = tempDataList[i].id;

            if (tempList.Contains(tempId))
            {
                Debug.LogError("WARNING! The list " + tempDataList[i].GetType() + " already contains ID: " + tempId);
            }
            else
            {
                tempList.Add(tempId);
            }
        }

        return tempDataList;
    }

    /// <summary>
    /// Splits the cloud string on '|' and assigns segments by position: 1 weapons, 2 drones, 3
    /// characters, 4 vehicles, 5 abilities, 6 grenades; segment 0 is not read. All six are reset to
    /// null first, so a shorter string can't leave segments from an earlier load. Example: "a|W|D"
    /// sets weapons to W and drones to D and leaves the other four null, so those types load from
    /// PlayerPrefs. A null string throws on Split.
    /// </summary>
    void ReadCloudData(string _clodData)
    {
        string[] temp = _clodData.Split('|');
        int len = temp.Length;
        wpCloudData = null;
        drCloudData = null;
        chCloudData = null;
        vhCloudData = null;
        abCloudData = null;
        grCloudData = null;

        if (len > 1)
        {
            wpCloudData = temp[1];
        }

        if (len > 2)
        {
            drCloudData = temp[2];
        }

        if (len > 3)
        {
            chCloudData = temp[3];
        }

        if (len > 4)
        {
            vhCloudData = temp[4];
        }

        if (len > 5)
        {
            abCloudData = temp[5];
        }

        if (len > 6)
        {
            grCloudData = temp[6];
        }
    }

    /// <summary>
    /// Static entry points that forward to the singleton. The first use of any of them may create
    /// the prefab instance and run a local load.
    /// </summary>
    public static WeaponDataModel GetWeaponData(int id)
    {
        return instance.GetWeaponDataInstance(id);
    }

    public static CharacterDataModel GetCharacterData(int id)
    {
        return instance.GetCharacterDataInstance(id);
    }

    public static DroneDataModel GetDroneData(int id)
    {
        return instance.GetDroneDataInstance(id);
    }

    public static VehicleDataModel GetVehicleData(int id)
    {
        return instance.GetVehicleDataInstance(id);
    }

    public static AbilityDataModel GetAbilityData(int id)
    {
        return instance.GetAbilityDataInstance(id);
    }

    public static GrenadeDataModel GetGrenadeData(int id)
    {
        return instance.GetGrenadeDataInstance(id);
    }

    /// <summary>
    /// Forwards to UnlockModInstance, which also saves the item type.
    /// </summary>
    public static void UnlockMod(ItemType itemType, ModType modType, int id, int modId, int modStatus)
    {
        instance.UnlockModInstance(itemType, modType, id, modId, modStatus);
    }

    public static void UnlockItem(ItemType itemType, int id)
    {
        instance.UnlockItemInstance(itemType, id);
    }

    /// <summary>
    /// If no instance exists yet, the getter runs a local load first, and this call then loads
    /// again with the given arguments.
    /// </summary>
    public static void LoadData(bool _fromCloud, string _cloudData)
    {
        instance.InstanceLoadData(_fromCloud, _cloudData);
    }

    /// <summary>
    /// Forwards to InstanceSaveData for one item type.
    /// </summary>
    public static void SaveData(ItemType _itemType, bool _saveToCloud)
    {
        instance.InstanceSaveData(_itemType, _saveToCloud);
    }

    /// <summary>
    /// Resolves the singleton: the cached object, else one found in the scene, else a copy of the
    /// "ItemsUnlocksContainer" prefab from Resources. Only the prefab path runs InstanceLoadData
    /// and DontDestroyOnLoad. An object found in the scene is used with whatever lists it already
    /// holds.
    /// </summary>
    public static ItemUnlocksData instance
    {
        get
        {
            // Unity's overloaded bool conversion treats a destroyed object as null, so a destroyed
            // instance is looked up again.
            if (!_instance)
            {
                _instance = (ItemUnlocksData)FindObjectOfType(typeof(ItemUnlocksData));

                if (!_instance)
                {
                    // The prefab must carry an ItemUnlocksData component. If no prefab of that
                    // name exists, Resources.Load returns null and Instantiate then throws.
                    GameObject container = Instantiate(Resources.Load<GameObject>("ItemsUnlocksContainer"));
                    _instance = container.GetComponent<ItemUnlocksData>();

                    // Loads from PlayerPrefs before the container is renamed and kept; this load
                    // also creates tempList for later saves.
                    _instance.InstanceLoadData(false,null);

                    container.name = "(singleton) " + typeof(ItemUnlocksData).ToString();

                    // Keeps the created container across scene loads, so the cached reference
                    // stays valid.
                    DontDestroyOnLoad(container);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// PlayerPrefs keys, one per item type, used by both the save and the load methods. Renaming
    /// one means earlier saves for that type are no longer found.
    /// </summary>
    public static string
        wpPPKey = "MapWaypointsData1",
        chPPkey = "MapWaypointsData2",
        drPPKey = "MapWaypointsData3",
        vhPPKey = "MapWaypointsData4",
        abPPKey = "MapWaypointsData5",
        grPPKey = "MapWaypointsData6"
    ;

    private void OnDisable()
    {
    }
}
