using UnityEngine;

/// <summary>
/// Base shield. By default it accepts every hit and does nothing else.
/// </summary>
public class ForceField : MonoBehaviour
{
    public bool Enabled;

    /// <summary>
    /// The return value says whether the shield took the hit.
    /// </summary>
    public virtual bool RecieveDamage(float damage, Vector3 hitPos, int teamId, int playerId)
    {
        return true;
    }

    public virtual void RechargeForceField() { }

    public virtual void UpgradeHp(float hpCoef) { }

    public virtual int ActorId { get; }
}

public enum ForceFieldType
{
    ForceFieldNormal
}
