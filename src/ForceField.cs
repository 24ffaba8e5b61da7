/*
 * Base shield whose virtual members do nothing: RecieveDamage returns false, ActorId returns 0,
 * and the others are empty until a subclass overrides them.
 */
using UnityEngine;


public class ForceField : MonoBehaviour {


    #region Public_VARIABLES

    public bool Enabled;

    // hit volume action
    public virtual bool RecieveDamage( float damage, Vector3 hitPos, int TeamId, int PlayerId ) { return false; }


    public virtual void RechargeForceField() { }


    public virtual void UpgradeHp(float hpCoef) { }


    // return active player id, shield related
    public virtual int ActorId { get { return 0; } }

    #endregion Public_VARIABLES
}

public enum ForceFieldType
{
    ForceFieldNormal
}
