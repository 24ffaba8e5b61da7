/*
 * Handles a networked pickup. The owning client, or any client when offline, runs its physics,
 * gives it a random horizontal push on spawn and streams its position, while the other clients
 * smooth toward that streamed position. When a player collider enters the trigger, the pickup
 * flies toward that player's root. Once it is close, an RPC to every client grants the bonus on
 * the client that owns the player, and the owner destroys the network object. If nobody collects
 * it, the owner destroys it after maxLifeTime.
 */
using Photon;
using System.Collections;
using UnityEngine;

public class Bonus : Photon.PunBehaviour, IPunObservable
{
    public enum Bonus_type
    {
        health,
        ammo_primary,
        ammo_special,
        ammo_drone,
        force_field,
        currency
    }

    public Bonus_type bonus_type;
    public int bonusValue = 1;

    private Transform target;
    private Transform myTransform;
    private GameObject reciever;
    private CharacterStats characterStats;
    private NetworkAgent targetNetworkAgent;
    private WeaponManager weaponManager;
    private AbilitiesManager abilitiesManager;
    private Vector3 remotePosition;
    private PhotonView otherpv;

    private Rigidbody rb;

    /// <summary>
    /// True on the client that simulates movement and decides when the pickup has reached its
    /// collector.
    /// </summary>
    private bool localControl;
    private bool cooldown;
    /// <summary>
    /// Guards RecieveBonusRPC so that a repeated call grants nothing more.
    /// </summary>
    private bool bonusGiven;
    /// <summary>
    /// Keeps the lifetime timeout from issuing PhotonNetwork.Destroy more than once.
    /// </summary>
    private bool destroyCommandSent;
    private bool physicsEnabled;

    private float RemoteSmoothing = 5f;
    private float maxLifeTime = 30f;

    private void Awake()
    {
        myTransform = GetComponent<Transform>();
        rb = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        localControl = this.photonView.isMine;
        // Offline, the local instance controls everything.
        if (!PhotonNetwork.connected)
        {
            localControl = true;
        }
        physicsEnabled = localControl;
        // Non-controlling clients get a kinematic Rigidbody, so only the streamed position moves
        // them.
        rb.isKinematic = !localControl;
        if (localControl)
        {
            Vector3 randomVector = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
            // Random horizontal direction scaled to an impulse of magnitude 5.
            Vector3 force = randomVector.normalized * 5f;
            rb.AddForce(force, ForceMode.Impulse);
        }
        StartCoroutine(LifeTime());
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        // Ownership is re-read after a master client change, and physics follows it.
        localControl = photonView.isMine;
        EnablePhysics(localControl);
    }

    private void EnablePhysics(bool enable)
    {
        // Skips the Rigidbody write when the state is unchanged.
        if(physicsEnabled == enable)
        {
            return;
        }
        physicsEnabled = enable;
        rb.isKinematic = !enable;    
    }

    private IEnumerator LifeTime()
    {
        float lifetime = 0f;
        // Loops until the collector is within 0.7 units. Only the controlling client can break
        // out, so only it sends the RPC.
        for (; ; )
        {
            if (localControl)
            {

                if (target != null)
                {
                    myTransform.position = Vector3.Lerp(myTransform.position, target.position, Time.deltaTime * 10f);
                    if (Vector3.Distance(myTransform.position, target.position) < 0.7f)
                    {
                        break;
                    }
                }

            }
            else
            {
                // A zero remotePosition means nothing has been received yet, so the pickup stays
                // where it spawned.
                if(remotePosition != Vector3.zero)
                {
                    myTransform.position = Vector3.Lerp(myTransform.position, remotePosition, Time.deltaTime * RemoteSmoothing);
                }
            }

            lifetime += Time.deltaTime;
            // The timeout requires ownership as well as elapsed time.
            if (lifetime > maxLifeTime && photonView.isMine && !destroyCommandSent)
            {
                destroyCommandSent = true;
                PhotonNetwork.Destroy(this.gameObject);
            }

            yield return null;
        }

        photonView.RPC("RecieveBonusRPC", PhotonTargets.All);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Once a collector is chosen, further trigger contacts are ignored.
        if (target != null)
        {
            return;
        }
        otherpv = other.GetComponent<PhotonView>();
        PlayerController pc = other.GetComponent<PlayerController>();
        // Only colliders carrying both a PhotonView and a PlayerController count as collectors,
        // and the target is their root. Each client runs this on its own copy, so each records its
        // own collector.
        if (otherpv != null && pc != null)
        {
            EnablePhysics(false);
            target = other.transform.root;
            targetNetworkAgent = target.GetComponent<NetworkAgent>();
            characterStats = target.GetComponent<CharacterStats>();
            weaponManager = target.GetComponent<WeaponManager>();
            abilitiesManager = target.GetComponent<AbilitiesManager>(); 
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    [PunRPC]
    private void RecieveBonusRPC()
    {
        if (!bonusGiven)
        {
            if (target != null)
            {
                // Only the client owning the collector's PhotonView applies the effect; the other
                // clients just mark the bonus as given.
                if (otherpv.isMine)
                {
                    // This outer catch swallows any failure while granting, so the destroy step
                    // below still runs.
                    try
                    {
                        switch (bonus_type)
                        {
                            case Bonus_type.health:
                                try
                                {
                                    characterStats.TakeHealth();
                                }
                                catch
                                {
                                    Debug.Log("can't recieve health bonus");
                                }
                                break;
                            case Bonus_type.ammo_primary:
                                weaponManager.RecieveAmmo(WeaponManager.WeaponType.Primary, 600f, true);
                                break;
                            case Bonus_type.ammo_special:
                                weaponManager.RecieveAmmo(WeaponManager.WeaponType.Special, 600f, true);
                                break;
                            case Bonus_type.ammo_drone:
                                abilitiesManager.RecieveSpecialBonusAmmo(ActionsController.ActionType.Drone, true);
                                break;
                            case Bonus_type.force_field:

                                try
                                {
                                    targetNetworkAgent.TurnOnForceField();
                                }
                                catch
                                {
                                    Debug.Log("can't activate force field");
                                }
                                break;
                            case Bonus_type.currency:
                                GameManager gm = ObjectFinder.GetGameManager();
                                if(gm != null)
                                {
                                    gm.GetCurrency(1);
                                }
                                break;
                            default: break;
                        }
                        ObjectFinder.GetGameManager().BonusSoundPlay();
                    }
                    catch { }
                }
            }
        }

        // Set even when nothing was granted, so later calls do nothing more.
        bonusGiven = true;
        if (photonView.isMine)
        {
            PhotonNetwork.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// The owner writes its position; the other clients store it for the smoothing in LifeTime.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(myTransform.position);
        }
        else
        {
            remotePosition = (Vector3)stream.ReceiveNext();
        }
    }
}
