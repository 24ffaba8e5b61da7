/*
 * Base projectile behaviour for the weapon classes below. Right after an instance spawns,
 * SetBullet sets its owner, team, range, raycast layer mask and the damage it actually deals.
 * SetDamage then passes that damage to a DamageReciever on the struck collider or, if there is
 * none, to a ForceField. Explode damages characters of other teams around a point, hitting each
 * actor id at most once per call. Subclasses override FindComponents, CreatePool and DisableBullet
 * to add their own movement and recycling, and hit-effect prefabs are chosen by the struck
 * collider's layer.
 */
using System;
using System.Collections.Generic;
using SelvivioScripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Bullet : MonoBehaviour
{
    public enum DamageType { Ballistic, Fire, Frost, ArmorPiercing, Explosive, Acid, Electicity, Healing }

    public float damage;
    public float stopForce;
    public float shootDistance;
    public float bulletSpeed;
    public float camShakeCoeff;
    [Space(10)]
    public GameObject hitEffectPrefab;
    public GameObject hitEffectPrefabWall;
    public GameObject hitEffectPrefabFlesh;
    [Space(10)]
    public DamageType damageType;
    public float effectPower;
    public float effectTime;
    /// <summary>
    /// Exponent applied to the explosion falloff factor in Explode; SetBullet clamps it to at most
    /// 1, and zero or a negative value leaves the linear falloff as it is.
    /// </summary>
    public float damageReduceDecreasePow;

    /// <summary>
    /// Full-damage range that BulletFast uses for its falloff; SetBullet always sets it, either
    /// from the passed distance or from the prefab shootDistance.
    /// </summary>
    [Space(10)]
    protected float effectiveDistance;

    /// <summary>
    /// Damage after SetBullet's player-count scaling; SetDamage sends this value, not damage, and
    /// the strike classes hand it on to their sub-bullets.
    /// </summary>
    protected float damageCorrected, stopForceCorrected;

    [SerializeField]
    protected int targetId, playerId, teamId;
    protected NetworkAgent networkAgent;

    protected bool isHittable, directHit;
    protected GameObject hitEffect;

    protected ForceField forceField;
    protected Bullet otherBullet;

    protected DamageReciever damageReciever;
    protected Transform myTransform, hittedTransformRoot, hittedTransform;
    /// <summary>
    /// lastHittedCollider together with lastTeamId acts as a cache key, so SetDamage repeats its
    /// GetComponent lookups only when the collider or the team differs from the previous call.
    /// </summary>
    protected Collider lastHittedCollider, hittedCollider;

    protected Vector3
        hitPosition,
        targetPosNormalized,
        relativePos,
        initialPos,
        stopForceVector;
    protected Quaternion hitEffectRotation;

    protected PlayerController myPlayerController;
    protected CharacterStats characterStats;

    protected int playersCount,
        layerMask;

    protected LayerMask targetLayerMask;

    protected SpecialBulletEffectApplyer specialBulletEffectApplyer;

    private int lastTeamId;

    // The prefab shootDistance, taken at the first SetBullet, since a positive distance overwrites it.
    private float prefabShootDistance = -1;

    /// <summary>
    /// Raised by ShakeCamera with the bullet position and camShakeCoeff; it is static, so one
    /// subscriber hears every bullet.
    /// </summary>
    public static event CameraShake OnCameraShake;

    [Space(10)]
    public bool reduceDamageWithRadius = true;

    public float explosionRadius = 5;
    public int maxHitCount = 5;
    /// <summary>
    /// Fixed bit masks for Physics queries; GetHitEffect compares layerMaskStone and layerMaskAlien
    /// against the single-bit mask of a collider's layer, so they only match when they hold exactly
    /// one bit.
    /// </summary>
    protected int layerMaskAlly = 4217601,
        layerMaskEnemy = 2120449,
        layerMaskStone = 256,
        layerMaskAlien = 2048,
        layerMaskHittable = 2119680,
        layerMaskUnhittable = 769,
        hitNum,
        hittedActorId;

    protected Collider hittedCol;
    protected SearchableCharacter sc;
    protected RaycastHit rcHit;
    protected float hitDistance,
        explosionDistance,
        damageReduceDistance;
    /// <summary>
    /// Explode points searchableCharacters at the static CharacterStats list by reference, so the
    /// list created here is replaced on the first explosion.
    /// </summary>
    protected List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>(),
    searchableCharactersToHit = new List<SearchableCharacter>();
    /// <summary>
    /// Actor ids already damaged during the current Explode call, used to skip duplicates.
    /// </summary>
    protected List<int> hittedActorIds = new List<int>();

    public int PlayerId
    {
        get { return playerId; }
        set { playerId = value; }
    }
    public int TeamId
    {
        get { return teamId; }
        set { teamId = value; }
    }
    /// <summary>
    /// Both calls are virtual: subclasses cache their own references in FindComponents and add
    /// pools for their sub-bullets in CreatePool.
    /// </summary>
    void                    Awake               ()
    {
        FindComponents();
        CreatePool();
    }

    protected virtual void  FindComponents      ()
    {
        myTransform = transform;
    }
    /// <summary>
    /// Empty here; SetDamage and Explode call it when asked to end the bullet, and subclasses that
    /// recycle themselves override it.
    /// </summary>
    protected virtual void  DisableBullet       ()
    {

    }

    protected virtual void CreatePool           ()
    {
        if (hitEffectPrefab != null)
            hitEffectPrefab.CreatePool(1);
        if (hitEffectPrefabWall != null)
            hitEffectPrefabWall.CreatePool(1);
        if (hitEffectPrefabFlesh != null)
            hitEffectPrefabFlesh.CreatePool(1);
    }

    /// <summary>
    /// Must be called after spawning, before the bullet needs its range, mask or damage. If
    /// newDamage is zero the prefab damage is kept.
    /// </summary>
    public virtual void SetBullet(int newPlayerId, int newTeamId, float newDamage, float newDistance, int newTargetId)
    {
        PlayerId = newPlayerId;
        TeamId = newTeamId;

        if (prefabShootDistance < 0)
            prefabShootDistance = shootDistance;

        // A positive distance becomes the full-damage range and the ray length is three times
        // that, capped below; for example 40 gives effectiveDistance 40 and shootDistance 120,
        // then 100.
        if (newDistance > 0)
        {
            effectiveDistance = newDistance;
            shootDistance = effectiveDistance * 3f;
        }
        else
        {
            // A zero or negative distance restores the prefab value, so a pooled instance does not
            // keep a range from an earlier shot.
            shootDistance = prefabShootDistance;
            effectiveDistance = shootDistance;
        }

        shootDistance = shootDistance <= 100 ? shootDistance : 100;
        if (myTransform == null)
            myTransform = transform;

        initialPos = myTransform.position;

        // The mask is picked by comparing this bullet's team with the local PlayerSpawner.TeamId.
        if (TeamId == PlayerSpawner.TeamId)
            layerMask = layerMaskAlly;
        else layerMask = layerMaskEnemy;

        if (newDamage != 0)
            damage = newDamage;
        if (damageType == DamageType.Fire)
        {
            // Fire bullets get an effect power tied to damage, for example damage 20 gives
            // effectPower 5.
            effectPower = damage / 4;
        }
        targetId = newTargetId;

        // Only for this team id, damage grows by a quarter for each player beyond the first: with
        // 3 players, 20 becomes 20 × 1.5 = 30.
        if (teamId == -777)
        {
            playersCount = NetworkScoreManager.PlayersCount;
            if (playersCount > 1)
            {
                damageCorrected = damage * (1 + (playersCount - 1) * 0.25f);
            }

            else
                damageCorrected = damage;
        }
        else
            damageCorrected = damage;

        // Keeps the falloff exponent at or below 1, so Pow never makes the falloff steeper than
        // linear.
        if (damageReduceDecreasePow > 1)
            damageReduceDecreasePow = 1;
        if (camShakeCoeff != 0)
            ShakeCamera();
    }

    /// <summary>
    /// Does nothing when the coefficient is zero or when nobody has subscribed to OnCameraShake.
    /// </summary>
    protected void ShakeCamera()
    {
        if (camShakeCoeff == 0)
            return;

        if (OnCameraShake != null)
            OnCameraShake(myTransform.position, camShakeCoeff);
    }

    /// <summary>
    /// Returns false only when a ForceField refuses the damage, or when a DamageReciever refuses it
    /// and passThroughFriend is set. A collider with neither component still counts as a hit and
    /// returns true. The push vector points from _initialPos to hitPos; for example stopForce 10
    /// and coefficient 0.5 give a length of 5.
    /// </summary>
    protected bool SetDamage(Collider otherCol, Vector3 _initialPos, Vector3 hitPos, float damageCoefficient = 1f, bool spawnHitEffect = false, bool destroyAfterHit = false, bool passThroughFriend = false)
    {
        stopForceCorrected = stopForce * damageCoefficient;
        stopForceVector = (hitPos - _initialPos).normalized * stopForceCorrected;

        if (otherCol != lastHittedCollider || teamId != lastTeamId)
        {
            lastHittedCollider = otherCol;
            lastTeamId = teamId;
            hittedTransform = otherCol.GetComponent<Transform>();
            damageReciever = otherCol.GetComponent<DamageReciever>();
            if (damageReciever == null)
                forceField = otherCol.GetComponent<ForceField>();
            else
                forceField = null;

            // GetHitEffect runs only inside this cache refresh, so repeated hits on the same
            // collider reuse the effect chosen earlier.
            if (spawnHitEffect)
                GetHitEffect(otherCol);
        }

        if (damageReciever != null)
        {
            isHittable = damageReciever.RecieveDamage(damageType, damageCorrected * damageCoefficient, hitPos, stopForceVector, effectPower, effectTime, TeamId, PlayerId);
            // With passThroughFriend, a refused hit returns before the effect is spawned and
            // before the bullet is disabled; without it, a refusal still falls through as a hit.
            if (!isHittable && passThroughFriend)
            {
                return false;
            }
        }
        else if (forceField != null)
        {
            isHittable = forceField.RecieveDamage(damageCorrected * damageCoefficient, hitPos, TeamId, PlayerId);
            if (!isHittable)
            {
                return false;
            }
        }

        // The effect is spawned after damage, using the hittedTransform and hitEffect cached
        // above.
        if (spawnHitEffect)
            SpawnHitEffect(otherCol, hitPos);

        if (destroyAfterHit)
            DisableBullet();

        return true;
    }

    public virtual void CompensateBulletLag(Vector3 _startVelocityV3, float _lagTime)
    {

    } // при выстреле в сеть компенсируем задежку (если есть)

    /// <summary>
    /// A direct-hit collider takes full damage first and its actor id is recorded, so the radius
    /// pass below does not damage it again. The radius pass then damages each qualifying actor with
    /// a distance falloff.
    /// </summary>
    public virtual void Explode(Collider _directHitCol, Vector3 _explosionPos, Quaternion _explosionRot, bool _disableAfterExplosion)
    {
        hittedActorIds.Clear();
        directHit = false;
        
        // Vector3.zero is treated as "no position given", so an explosion exactly at the world
        // origin uses the bullet's own position.
        if (_explosionPos == Vector3.zero)
            _explosionPos = myTransform.position;

        if (_directHitCol != null)
        {
            damageReciever = _directHitCol.GetComponent<DamageReciever>();
            if (damageReciever != null)
            {
                hittedActorId = damageReciever.ActorId;
                hittedActorIds.Add(hittedActorId);
                directHit = true;
            }
            else
            {
                forceField = _directHitCol.GetComponent<ForceField>();
                if (forceField != null)
                {
                    hittedActorId = forceField.ActorId;
                    hittedActorIds.Add(hittedActorId);
                    directHit = true;
                }
            }

            if (directHit)
                SetDamage(_directHitCol, myTransform.position, _explosionPos, 1, false, false, true);
        }

        if (hitEffectPrefab != null)
            hitEffectPrefab.Spawn(_explosionPos, _explosionRot);

        searchableCharactersToHit.Clear();

        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            sc = searchableCharacters[i];
            if (sc.scTeamId != TeamId)
            {
                // Half the character's bounds depth is added to the radius, so a large character
                // whose centre lies slightly outside the radius is still a candidate.
                if (Vector3.Distance(sc.scTransform.position, _explosionPos) <= explosionRadius + sc.scBounds.size.z / 2)
                {
                    searchableCharactersToHit.Add(sc);
                }
            }

        }

        for (int i = 0; i < searchableCharactersToHit.Count; i++)
        {
            sc = searchableCharactersToHit[i];
            // The ray stops at the first collider on layerMask, so cover between the blast and the
            // character takes the hit, and the struck collider, not sc, is what gets damaged.
            if (Physics.Raycast(_explosionPos, sc.scTransform.position - _explosionPos, out rcHit, explosionRadius, layerMask))
            {
                hittedCol = rcHit.collider;

                damageReciever = hittedCol.GetComponent<DamageReciever>();
                if (damageReciever != null)
                {
                    hittedActorId = damageReciever.ActorId;
                }
                else
                {
                    forceField = hittedCol.GetComponent<ForceField>();
                    if (forceField == null)
                        continue;
                    hittedActorId = forceField.ActorId;
                }

                if (!hittedActorIds.Contains(hittedActorId))
                {
                    hittedActorIds.Add(hittedActorId);

                    explosionDistance = Vector3.Distance(rcHit.point, _explosionPos);

                    // Hits closer than one unit count as distance zero, so they get the full
                    // coefficient.
                    explosionDistance = explosionDistance >= 1 ? explosionDistance : 0;
                    // Linear falloff, for example radius 5 and distance 2.5 give 0.5; with
                    // reduceDamageWithRadius off the factor is 1.
                    damageReduceDistance = !reduceDamageWithRadius ? 1 : 1 - explosionDistance / explosionRadius;

                    if (damageReduceDecreasePow > 0)
                    {
                        // With an exponent below 1 the curve bends upward, for example 0.5 to the
                        // power 0.5 ≈ 0.71.
                        damageReduceDistance = Mathf.Pow(damageReduceDistance, damageReduceDecreasePow);
                    }

                    SetDamage(hittedCol, _explosionPos, rcHit.point, damageReduceDistance, false, false, true);
                }
            }
        }
        if (_disableAfterExplosion)
            DisableBullet();
    }

    /// <summary>
    /// Casts from the current position along _dir for exactly its length, using this bullet's layer
    /// mask.
    /// </summary>
    public bool CheckCollisionAtPos(Vector3 _dir)
    {
        return Physics.Raycast(myTransform.position, _dir, _dir.magnitude, layerMask);
    }

    /// <summary>
    /// Skipped when the point is off camera. The target's position is flattened to the hit height,
    /// so the effect faces horizontally away from the target's vertical axis.
    /// </summary>
    protected void SpawnHitEffect(Collider col, Vector3 _pos)
    {
        if (!GameCamera.PointIsVisible(_pos))
            return;

        targetPosNormalized = new Vector3(hittedTransform.position.x, _pos.y, hittedTransform.position.z);
        relativePos = _pos - targetPosNormalized;

        // A hit exactly on that axis gives a zero vector, which LookRotation cannot use, so
        // identity is used instead.
        if (relativePos != Vector3.zero)
            hitEffectRotation = Quaternion.LookRotation(relativePos);
        else
            hitEffectRotation = Quaternion.identity;

        hitEffect.Spawn(_pos, hitEffectRotation);
    }

    /// <summary>
    /// Faces the effect along the surface normal; hitEffect must already have been chosen, as
    /// BulletFastHit does by calling GetHitEffect first.
    /// </summary>
    protected void SpawnHitEffect(Vector3 _pos, Vector3 _norm)
    {
        if (!GameCamera.PointIsVisible(_pos))
            return;
        hitEffectRotation = Quaternion.LookRotation(_norm);
        hitEffect.Spawn(_pos, hitEffectRotation);
    }

    /// <summary>
    /// The collider's layer is turned into a one-bit mask. If the wall or flesh prefab for that
    /// layer is not assigned, the generic prefab is used.
    /// </summary>
    protected void GetHitEffect(Collider col)
    {
        targetLayerMask = 1 << col.gameObject.layer;

        if (targetLayerMask == layerMaskStone && hitEffectPrefabWall != null)
            hitEffect = hitEffectPrefabWall;
        else if (targetLayerMask == layerMaskAlien && hitEffectPrefabFlesh != null)
            hitEffect = hitEffectPrefabFlesh;
        else hitEffect = hitEffectPrefab;
    }

    public delegate void CameraShake(Vector3 pos, float power);
}
