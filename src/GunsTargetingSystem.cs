/*
 * Aims up to two gun transforms at a shared point. That point is moved along its parent's local Z
 * axis to a smoothed distance to a look-at target. After waiting one frame, the coroutine gets the
 * target from the root's ComponentFinder and stops for good if the target is null. Each frame it
 * eases the offset toward the current distance, clamps it to 5–50, and re-aims only when the value
 * changed.
 */
using UnityEngine;
using System.Collections;

public class GunsTargetingSystem : MonoBehaviour
{
    public Transform gun1;
    public Transform gun2;
    public Transform localTarget;

    //PRIVATE MEMBERS
    private Transform lookAtTarget;

    Transform myTransform;

    float offset;

    float offsetFrameAgo;

    //Use this for initialization
    void Start ()
    {
        myTransform = transform;
        StartCoroutine(BarrelsLookAtTargetCor());
    }

    IEnumerator BarrelsLookAtTargetCor()
    {
        yield return null;

        ComponentFinder cf = transform.root.GetComponent<ComponentFinder>();

        lookAtTarget = cf.FactLookAt();

        if (lookAtTarget == null)
            yield break;

        while (true)
        {
            yield return null;

            // The offset closes a share of the gap set by deltaTime times 10 each frame. For
            // example, with offset 5, distance 25 and deltaTime 0.02, the share is 0.2, so 5 + 0.2
            // × 20 = 9.
            offset = Mathf.Lerp(offset, Vector3.Distance(myTransform.position, lookAtTarget.position), Time.deltaTime * 10f);

            // Targets closer than 5 or farther than 50 units are held at these limits.
            offset = Mathf.Clamp(offset, 5f, 50f);

            // This is an exact float comparison. Once the offset stops changing, for example when
            // it is pinned at 5 or 50, the guns are not re-aimed.
            if (offset != offsetFrameAgo)
            {
                offsetFrameAgo = offset;
           
                if (offset < 5f)
                    offset = 5f;

                // A null gun is skipped below, but localTarget is always moved.
                localTarget.localPosition = new Vector3(0, 0, offset);

                if (gun1 != null)
                    gun1.LookAt(localTarget);

                if (gun2 != null)
                    gun2.LookAt(localTarget);
            }
        }
    }
}
