using UnityEngine;

/// <summary>
/// A special ability whose effect is its field: the graphics effect (a shield, healing or hacking
/// field...) is raised by StartAction and lowered after the fire time. Each use spends the whole
/// charge, so the energy cooldown starts again from zero.
/// </summary>
public class AbilityActivatorField : AbilityActivator {

    /// <summary>
    /// A Bullet field serves its owner's team from the frame it is raised (HackField scans one
    /// frame later).
    /// </summary>
    public override void StartAction()
    {
        base.StartAction();

        Bullet field = graphicsEffect.GetComponent<Bullet>();
        if (field != null)
        {
            field.SetBullet(networkAgent.PlayerId, networkAgent.TeamId, 0, 0, -1);
        }
    }

    public override void Fire()
    {
        base.Fire();

        // base.Fire does not stop this override on cooldown, so it checks again.
        if (cooldown)
        {
            return;
        }

        ResetEnergy();
        StartCoroutine(RegenCor(0));
    }
}
