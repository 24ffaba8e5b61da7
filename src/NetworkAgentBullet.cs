/*
 * Carries a projectile's owner, team and damage across Photon clients so every copy can fly and
 * explode the same way. The owner sets the values and sends them with a timestamp, and each
 * receiver moves its copy ahead by the measured delay. Detonation is sent to everyone once, or
 * called directly when not in a room.
 */
using UnityEngine;

public class NetworkAgentBullet : Photon.PunBehaviour, IPunObservable
{
    [SerializeField]
    private int teamId;
    [SerializeField]
    private int playerId;

    [SerializeField]
    private float damage;

    Bullet bullet;

    /// <summary>
    /// Makes NetworkedDetonation run at most once per bullet.
    /// </summary>
    bool detonationInitiated = false;

    private void Awake()
    {
        bullet = GetComponent<Bullet>();
    }

    /// <summary>
    /// Only the owner stores and sends the values; PhotonNetwork.time goes along so receivers can
    /// measure travel delay.
    /// </summary>
    public void SetBulletNetworked(int _playerId, int _teamId, float _damage, Vector3 _startVelocityV3)
    {
        if (photonView.isMine)
        {
            playerId = _playerId;
            teamId = _teamId;
            damage = _damage;

            photonView.RPC("SetBulletRPC", PhotonTargets.Others, _playerId, _teamId, _damage, _startVelocityV3, PhotonNetwork.time);
        }
    }

    public void NetworkedDetonation(Quaternion _hitEffectDir)
    {
        if (detonationInitiated)
        {
            return;
        }
        detonationInitiated = true;

        // Outside a room there are no other copies, so the explosion is run directly.
        if (!PhotonNetwork.inRoom)
        {
            DetonateRPC(playerId, teamId, damage, transform.position, _hitEffectDir);       
        }
        else if (photonView.isMine)
        {
            photonView.RPC("DetonateRPC", PhotonTargets.All, playerId, teamId, damage, transform.position, _hitEffectDir);
        }
    }

    public GameObject ClientSpawn(string prefabName, bool setProtector, Vector3 pos, Quaternion rot)
    {
        if (!photonView.isMine) return null;

        GameObject spawnedObject = PhotonNetwork.Instantiate(prefabName, pos, rot, 0);
        NetworkAgent spawnedObjectNetworkAgent = spawnedObject.GetComponent<NetworkAgent>();
        if (spawnedObjectNetworkAgent != null)
        {
            spawnedObjectNetworkAgent.SetCharacter(playerId, teamId, 0);
        }

        CharacterCustomizer spawnedCharacterCustomizer = spawnedObject.GetComponent<CharacterCustomizer>();
        if (spawnedCharacterCustomizer != null)
        {
            spawnedCharacterCustomizer.SetCharacterMods();
        }

        Ai spawnedObjectAi = spawnedObject.GetComponent<Ai>();
        if (spawnedObjectAi != null)
        {
            spawnedObjectAi.Protector = setProtector;
        }
        return spawnedObject;
    }

    public void NetworkDestroy()
    {
        if (photonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }


    [PunRPC]
    public void SetBulletRPC(int _playerId, int _teamId, float _damage, Vector3 _startVelocity, double _sendTime)
    {
        teamId = _teamId;
        playerId = _playerId;
        damage = _damage;

        bullet.SetBullet(playerId, teamId, _damage, 0f, -1);

        // For example, a send at 100.20 s received at 100.35 s gives a lag of 0.15 s for the
        // bullet to make up.
        float lag = (float)(PhotonNetwork.time - _sendTime);

        bullet.CompensateBulletLag(_startVelocity, lag);
    }
    [PunRPC]
    public void DetonateRPC(int _playerId, int _teamId, float _damage, Vector3 _explosionPosition, Quaternion _explosionRotation)
    {
        bullet.SetBullet(_playerId, _teamId, _damage, 0f, -1);
        bullet.Explode(null, _explosionPosition , _explosionRotation, false);
    }

    /// <summary>
    /// Streams nothing; all bullet state travels through the RPCs.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        
    }
}
