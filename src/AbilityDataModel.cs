using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a value type, so an entry read from a list is a copy and must be written back after it
/// is changed. Abilities carry only the unlock status.
/// </summary>
[System.Serializable]
public struct AbilityDataModel
{
    public int id;
    public int unl;

    public AbilityDataModel(int _id, int _unl)
    {
        id = _id;
        unl = _unl;
    }
}

/// <summary>
/// Copies of this container share the same dataList instance.
/// </summary>
public struct AbilityListContainer
{
    public List<AbilityDataModel> dataList;

    public AbilityListContainer(List<AbilityDataModel> _dataList)
    {
        dataList = _dataList;
    }
}
