/*
 * Marks one formation slot. droneTransform is the drone that DroneFormationHelper has assigned to
 * it, or null when the slot is free.
 */
using UnityEngine;

public class DronePositionHelper : MonoBehaviour {
    public Transform droneTransform;
}
