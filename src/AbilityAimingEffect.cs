using UnityEngine;

/// <summary>
/// Aim indicator of a directional ability on the local player: a line from the player to the
/// target point and a marker there. The camera pitch sets the range, from minDistance looking
/// straight down to maxDistance looking level or up; the marker grows to full size over the
/// ability's activation time.
/// </summary>
public class AbilityAimingEffect : MonoBehaviour
{
    public LineRenderer aimLine;
    public Transform targetMarker;

    private PlayerController owner;
    private Transform origin;
    private float minDistance;
    private float maxDistance;
    private float activationTime;

    private float lifetime;
    private Vector3 markerScale = Vector3.one;

    void Awake()
    {
        if (targetMarker != null)
        {
            markerScale = targetMarker.localScale;
        }
    }

    void OnEnable()
    {
        lifetime = 0;
    }

    public void InitializeAimingEffect(PlayerController _owner, Transform _origin, float _minDistance, float _maxDistance, float _activationTime)
    {
        owner = _owner;
        origin = _origin;
        minDistance = _minDistance;
        maxDistance = _maxDistance;
        activationTime = _activationTime;
        lifetime = 0;
    }

    void LateUpdate()
    {
        if (owner == null || origin == null)
        {
            return;
        }

        lifetime += Time.deltaTime;

        Vector3 aimDirection = origin.forward;
        float pitchCoeff = Mathf.Clamp01(Vector3.Angle(Vector3.down, aimDirection) / 90f);
        float distance = Mathf.Lerp(minDistance, maxDistance, pitchCoeff);

        // Straight down has no horizontal direction, so the body's facing is used.
        Vector3 flatDirection = new Vector3(aimDirection.x, 0, aimDirection.z);
        if (flatDirection.sqrMagnitude < 0.0001f)
        {
            flatDirection = owner.transform.forward;
            flatDirection.y = 0;
        }
        flatDirection.Normalize();

        Vector3 startPos = owner.transform.position;
        Vector3 targetPos = startPos + flatDirection * distance;

        if (targetMarker != null)
        {
            float charge = activationTime > 0 ? Mathf.Clamp01(lifetime / activationTime) : 1f;
            targetMarker.position = targetPos;
            targetMarker.localScale = markerScale * charge;
        }

        if (aimLine != null)
        {
            aimLine.useWorldSpace = true;
            aimLine.positionCount = 2;
            aimLine.SetPosition(0, startPos);
            aimLine.SetPosition(1, targetPos);
        }
    }
}
