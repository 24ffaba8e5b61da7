/*
 * Passes hits on a collider to the CharacterStats in its parents, along with this part's
 * damageCoeff. The team and actor ids come from the NetworkAgent beside those stats. Friendly
 * positive damage is refused. Anything else is forwarded.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class DamageReciever : MonoBehaviour {

    private CharacterStats characterStats;
    private SpecialBulletEffectApplyer specialBulletEffectApplyer;
    private NetworkAgent networkAgent;

    private float recievedDamage;

    public float damageCoeff = 1;

	// Use this for initialization
	void Start () {

        characterStats = GetComponentInParent<CharacterStats>();
        networkAgent = characterStats.GetComponent<NetworkAgent>();

        specialBulletEffectApplyer = characterStats.GetComponent<SpecialBulletEffectApplyer>();

    }

    public int TeamId{
        get{
            return networkAgent.TeamId;
        }
    }

    public int ActorId
    {
        get
        {
            return networkAgent.photonView.viewID;
        }
    }

    public bool CheckFriendly(int teamId){
        return teamId == networkAgent.TeamId;
    }

    public SpecialBulletEffectApplyer SpecialBulletEffectApplyer{
        get
        {
            return specialBulletEffectApplyer;
        }
    }

    /// <summary>
    /// Returns whether the hit was passed on. From another team, any amount is applied. From the
    /// same team, 10 is refused and returns false, while -5 or 0 is applied and returns true.
    /// </summary>
    public bool RecieveDamage(Bullet.DamageType damageType, float damage, Vector3 hitPoint, Vector3 stopForceVector, float effectPower, float effectTime, int teamId, int playerId)
    {
        if (teamId != networkAgent.TeamId)
        {
            recievedDamage = damage;

            characterStats.TakeDamage(damageType, recievedDamage, damageCoeff, hitPoint, stopForceVector, effectPower, effectTime, playerId);

            return true;
        }
        else {
            if (damage > 0)
            {
                return false;
            }
            else {
                recievedDamage = damage;

                characterStats.TakeDamage(damageType, recievedDamage, damageCoeff, hitPoint, stopForceVector, effectPower, effectTime, playerId);

                return true;
            }
        }

    }
}
