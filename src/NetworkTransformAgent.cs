using UnityEngine;

/// <summary>
/// Syncs the character root's position and rotation. The controlling client sends them with its
/// velocity; remote copies extrapolate by that velocity and ease toward the received pose. Both
/// measure the horizontal speed of the root from its own movement.
/// </summary>
public class NetworkTransformAgent : Photon.PunBehaviour, IPunObservable
{
    private float positionLerpSpeed = 10f;
    private float rotationLerpSpeed = 10f;
    // A larger gap (respawn, teleport) is closed at once.
    private float teleportDistance = 10f;

    [SerializeField]
    private float linearMovingSpeed;

    private Transform myTransform;
    private NetworkAgent networkAgent;

    private Vector3 positionFrameAgo;
    private Vector3 velocity;

    private Vector3 networkPosition;
    private Quaternion networkRotation;
    private Vector3 networkVelocity;
    private bool networkPoseReceived;

    public float LinearMovingSpeed
    {
        get { return linearMovingSpeed; }
    }

    void Awake()
    {
        myTransform = transform;
        networkAgent = GetComponent<NetworkAgent>();
        positionFrameAgo = myTransform.position;
        networkPosition = myTransform.position;
        networkRotation = myTransform.rotation;
    }

    void OnEnable()
    {
        positionFrameAgo = myTransform.position;
        linearMovingSpeed = 0f;
        networkPoseReceived = false;
    }

    void Update()
    {
        if (!networkAgent.LocalControl && networkPoseReceived)
        {
            networkPosition += networkVelocity * Time.deltaTime;

            if (Vector3.Distance(myTransform.position, networkPosition) > teleportDistance)
            {
                myTransform.position = networkPosition;
            }
            else
            {
                myTransform.position = Vector3.Lerp(myTransform.position, networkPosition, Time.deltaTime * positionLerpSpeed);
            }
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, networkRotation, Time.deltaTime * rotationLerpSpeed);
        }
    }

    void LateUpdate()
    {
        Vector3 movement = myTransform.position - positionFrameAgo;
        positionFrameAgo = myTransform.position;

        if (Time.deltaTime <= 0f)
        {
            return;
        }

        velocity = movement / Time.deltaTime;
        linearMovingSpeed = new Vector3(velocity.x, 0f, velocity.z).magnitude;

        // Jitter below this is treated as standing still.
        if (linearMovingSpeed < 0.05f)
        {
            linearMovingSpeed = 0f;
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(myTransform.position);
            stream.SendNext(myTransform.rotation);
            stream.SendNext(velocity);
        }
        else
        {
            networkPosition = (Vector3)stream.ReceiveNext();
            networkRotation = (Quaternion)stream.ReceiveNext();
            networkVelocity = (Vector3)stream.ReceiveNext();

            // The first pose places the copy where the owner is.
            if (!networkPoseReceived)
            {
                myTransform.position = networkPosition;
                myTransform.rotation = networkRotation;
                positionFrameAgo = networkPosition;
                networkPoseReceived = true;
            }
        }
    }
}
