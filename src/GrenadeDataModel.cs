/*
 * Serializable grenade record pairing an id with a unl value, plus a struct that wraps a list of
 * such records.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct GrenadeDataModel
{
    public int id;
    public int unl;

    public GrenadeDataModel(int _id, int _unl)
    {
        id = _id;
        unl = _unl;
    }
}

public struct GrenadeListContainer
{
    public List<GrenadeDataModel> dataList;

    public GrenadeListContainer(List<GrenadeDataModel> _dataList)
    {
        // Stores the reference passed in; the list is not copied.
        dataList = _dataList;
    }
}
