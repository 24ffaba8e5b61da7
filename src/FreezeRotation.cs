/*
 * Each frame, copies the rotation of the WeaponPlatform transform under the same root, zeroing the
 * quaternion's x and z components so only rotation about the vertical axis remains.
 */
using UnityEngine;

public class FreezeRotation : MonoBehaviour
{
    private Quaternion rotation;
    private Transform weaponPlatform;

    private void OnEnable()
    {
        Transform[] transforms = transform.root.GetComponentsInChildren<Transform>(true);
        foreach (Transform tr in transforms)
        {
            if (tr.name == "WeaponPlatform")
            {
                weaponPlatform = tr;
                break;
            }
        }
        rotation = weaponPlatform.rotation;
    }

    private void LateUpdate()
    {
        rotation = weaponPlatform.rotation;
        rotation.x = 0;
        rotation.z = 0;
        transform.rotation = rotation;
    }
}
