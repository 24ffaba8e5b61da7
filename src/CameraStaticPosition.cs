/*
 * Tags an object with a CameraPosType value that other code can read to identify this camera spot.
 */
using UnityEngine;

public class CameraStaticPosition : MonoBehaviour {
    public enum CameraPosType
    {
        DefaultCenter,
        DefaultTeam1,
        DefaultTeam2,
        DefaultArmoryMain,
        DefaultArmoryPlayer,
        DefaultArmoryWeapon,
        DefaultArmorySupport,
        DefaultArmoryVehicle,
    }
    public CameraPosType cameraPosType;
}
