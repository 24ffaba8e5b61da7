/*
 * Plain serializable data. DroneDataModel carries three ints and an int array, and
 * DroneListContainer wraps a list of them as a single value.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct DroneDataModel {
    public int id;
    public int unl;
    public int mt;
    public int[] mtd;
    public DroneDataModel (int _id, int _unl, int _mt, int[] _mtd){
        id=_id;
        unl=_unl;
        mt=_mt;
        mtd=_mtd;
    }
}

public struct DroneListContainer {
    public List<DroneDataModel> dataList;
    public DroneListContainer(List<DroneDataModel> _dataList) {
        this.dataList=_dataList;
    }
}
