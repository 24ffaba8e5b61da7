/*
 * Plain data holders: a serializable record of four values and a container wrapping a list of
 * them. Both constructors store the caller's array and list references.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct VehicleDataModel {
    public int id;
    public int unl;
    public int mt;
    public int[] mtd;
    public VehicleDataModel (int _id, int _unl, int _mt, int[] _mtd){
        id=_id;
        unl=_unl;
        mt=_mt;
        mtd=_mtd;
    }
}

public struct VehicleListContainer {
    public List<VehicleDataModel> dataList;
    public VehicleListContainer(List<VehicleDataModel> _dataList) {
        this.dataList=_dataList;
    }
}
