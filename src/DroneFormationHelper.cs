/*
 * Assigns drones to child slot transforms. OnEnable caches the DronePositionHelper children.
 * getFormationPosition returns the slot the drone already holds, or claims the first free slot
 * found before it. When it claims a slot it releases any later slot the same drone held, so drones
 * move forward into gaps. It returns null when every slot belongs to other drones.
 */
using UnityEngine;

public class DroneFormationHelper : MonoBehaviour {
    private DronePositionHelper[] dronePositionHelpers;
    private int dpsCount;

    private void OnEnable() {
        dronePositionHelpers=GetComponentsInChildren<DronePositionHelper>();
        dpsCount=dronePositionHelpers.Length;
    }
    
    public Transform getFormationPosition(Transform droneTransform)  {
        for (int i=0; i<dpsCount; i++) {
            if (dronePositionHelpers[i].droneTransform==droneTransform) {
                return dronePositionHelpers[i].transform;
            } else if (dronePositionHelpers[i].droneTransform==null) {
                dronePositionHelpers[i].droneTransform=droneTransform;
                // For example, a drone in slot 3 that finds slot 1 free takes slot 1, and slot 3
                // is cleared for other drones.
                if (i+1<dpsCount) {
                    for (int j=i+1; j<dpsCount; j++) {
                        if (dronePositionHelpers[j].droneTransform==droneTransform) {
                            dronePositionHelpers[j].droneTransform=null;
                        }
                    }
                }
                return dronePositionHelpers[i].transform;
            }
        }
        return null;
    }
}
