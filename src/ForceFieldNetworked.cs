/*
 * Runs a damageable force field whose state is shared through a parent NetworkAgent. On the
 * controlling client, hit points, regeneration and lifetime set a target scale between disableSize
 * and 1. That scale is eased toward and published to the agent, while remote copies simply read it
 * back. A coroutine started in Start applies the scale every frame and switches the renderer and
 * collider whenever the scale crosses disableSize. A second coroutine flashes a per-instance
 * material on each accepted hit.
 */
using System.Collections;
using UnityEngine;

public class ForceFieldNetworked : ForceField
{
    [Space(10f)]
    [Header("Serialized private vars")]
    [SerializeField] private float maxHp;
    [SerializeField] private float hp;
    [SerializeField] private float regenCooldownTime;
    [SerializeField] private float targetForceFieldScale;
    [SerializeField] private bool localControl;

    public float startHp = 300;
    public float maxLifeTime = 10f;
    public float disableSize = 0.8f;
    public float maxFlashTime = 1f;
    public float regenTickMax = 1f;
    public float regenCooldownMax = 3f;
    public bool getBonus;
    public float regenRate;

    private Renderer rend;
    private Material matDybamic;
    private Material matStatic;
    private Collider col;
    private Transform myTransform;

    private float collapseCoef;
    private float lifetime;
    private float flashTime;
    private float regenTickTime;
    private float timeFromLastHit;
    private float forceFieldScale = 0;
    private float lastForceFieldScale = 0;
    private float transp = 0;
    private float baseTransp = 0;
    private NetworkAgent networkAgent;

    private bool lastScaleChecked = false;
    private bool forceFieldEnabled;
    private bool lifeTimeLimited;
    private bool dynamicMatCorRunning;
    private Coroutine dynamicMatCor;
    private Vector3 startForceFieldScale;
    private int rampId;

    public NetworkAgent NetworkAgent
    {
        set { networkAgent = value; }
    }

    public int TeamId
    {
        get { return networkAgent.TeamId; }
    }

    public override int ActorId
    {
        get { return networkAgent.photonView.viewID; }
    }

    public bool CheckFriendly(int teamId)
    {
        return teamId == networkAgent.TeamId;
    }

    private void Awake()
    {
        col = GetComponent<Collider>();
        rend = GetComponent<Renderer>();
        // The shared material is the resting look. Start later takes an instance copy of it, and
        // only that copy is animated during hit flashes.
        matStatic = rend.sharedMaterial;
        myTransform = GetComponent<Transform>();
        startForceFieldScale = myTransform.localScale;

        //HitPoints
        maxHp = startHp;
        hp = startHp;

        //Scale
        forceFieldScale = 1;
        targetForceFieldScale = 1;

        //LifeTime
        lifeTimeLimited = maxLifeTime > 0;
        lifetime = maxLifeTime;

        //Dync material
        rampId = Shader.PropertyToID("_Ramp");
        // If the shader has no _Ramp property, baseTransp stays 0 and a flash ramps from 0.25 down
        // to 0.
        if (matStatic.HasProperty("_Ramp"))
        {
            baseTransp = matStatic.GetFloat(rampId);

        }

        transp = baseTransp;
    }

    private void Start()
    {
        CheckLocalControl();
        StartCoroutine(ForceFieldCor());

        // Reading rend.material creates a per-renderer copy. Assigning matStatic back straight
        // away keeps the shared look until a hit switches to the copy.
        matDybamic = rend.material;
        rend.material = matStatic;

        RechargeForceField();
    }

    public void SetMaxHp(float _coeff)
    {
        // Keeps the current hit-point fraction while rescaling. For example, hp 150 of 300 with a
        // coefficient of 2 gives maxHp 600 and hp 300.
        float percent = this.hp / this.maxHp;
        this.maxHp = this.startHp * _coeff;
        this.hp = this.maxHp * percent;
    }

    public void CheckLocalControl()
    {
        // If no agent has been assigned, it is taken from the parents and told about this field.
        // Layer 21 is then used when the agent's team matches the local player's team, and layer
        // 22 otherwise.
        if (networkAgent == null)
        {
            networkAgent = transform.GetComponentInParent<NetworkAgent>();
            if (networkAgent != null)
            {
                networkAgent.ForceFieldNetworked = this;
            }
        }
        localControl = networkAgent.LocalControl;

        if (networkAgent.TeamId == PlayerSpawner.TeamId)
        {
            gameObject.layer = 21;
        }
        else
        {
            gameObject.layer = 22;
        }
    }

    public void SetInvisible(bool invisible)
    {
        if (invisible)
        {
            rend.enabled = false;
        }
        else
        {
            // Making the field visible again only turns the renderer back on if the field is
            // active, so a collapsed field stays hidden.
            if (forceFieldEnabled)
            {
                rend.enabled = true;
            }
        }
    }

    public override void RechargeForceField()
    {
        hp = maxHp;
        forceFieldScale = 1;
        targetForceFieldScale = 1;

        lifetime = maxLifeTime;
    }

    public override bool RecieveDamage(float damage, Vector3 hitPos, int teamId, int playerId)
    {
        // Hits from the field's own team are rejected, and nothing changes. Only the controlling
        // client subtracts hit points and restarts the regeneration cooldown, but every copy
        // flashes. A hit during a running flash just resets its timer instead of starting a second
        // coroutine.
        if (teamId == networkAgent.TeamId)
        {
            return false;
        }

        if(localControl)
        {
            hp -= damage;
            regenCooldownTime = 0;
        }

        if (maxFlashTime > 0)
        {
            if (dynamicMatCorRunning)
            {
                flashTime = maxFlashTime;
            }
            else
            {
                dynamicMatCor = StartCoroutine(DynamicMaterialCor());
            }
        }

        return true;
    }

    IEnumerator ForceFieldCor()
    {
        yield return null;

        while (true)
        {
            if (!localControl)
            {
                forceFieldScale = networkAgent.ForceFieldScale;
                targetForceFieldScale = forceFieldScale;
            }
            else
            {
                // Maps the hp fraction linearly onto the range from disableSize to 1. For example,
                // with disableSize 0.8 and hp 150 of 300, the target is 0.8 + 0.2 × 0.5 = 0.9.
                targetForceFieldScale = (disableSize + (1f - disableSize) * (hp / maxHp));

                // Eases toward the target. At 60 fps the factor is about 0.17, so roughly a sixth
                // of the remaining gap closes each frame.
                forceFieldScale = Mathf.Lerp(forceFieldScale, targetForceFieldScale, Time.deltaTime * 10f);

                networkAgent.ForceFieldScale = forceFieldScale;

                if (lifeTimeLimited)
                {
                    if (forceFieldEnabled)
                    {
                        lifetime -= Time.deltaTime;
                        // Expiry collapses the field through ActivateForceField. Lifetime only
                        // counts down while the field is enabled.
                        if (lifetime < 0)
                        {
                            ActivateForceField(false);
                        }
                    }
                }

                if (regenRate > 0)
                {
                    // Regeneration starts only after regenCooldownMax seconds without a hit. After
                    // that, every regenTickMax seconds it adds regenRate times maxHp, capped at
                    // maxHp. For example, a rate of 0.1 with maxHp 300 adds 30 per tick.
                    if (regenCooldownTime > regenCooldownMax)
                    {

                        regenTickTime += Time.deltaTime;
                        if (regenTickTime > regenTickMax)
                        {
                            regenTickTime = 0;
                            hp += maxHp * regenRate;
                            hp = hp <= maxHp ? hp : maxHp;
                        }
                    }
                    else
                    {
                        regenCooldownTime += Time.deltaTime;
                    }
                }
            }

            // With hp at 0 the target equals disableSize, while the collapsed scale sits below it.
            // The lerp then approaches disableSize without exceeding it, so the field stays off
            // until hp rises through regeneration or RechargeForceField.
            if (forceFieldScale <= disableSize)
            {
                if (forceFieldEnabled) { ActivateForceField(false); }
            }
            else
            {
                if (!forceFieldEnabled) { ActivateForceField(true); }
            }

            // The transform is only written when the scale has changed since the last write.
            if (lastForceFieldScale != forceFieldScale)
            {
                myTransform.localScale = startForceFieldScale * forceFieldScale;
                lastForceFieldScale = forceFieldScale;
            }

            yield return null;
        }
    }

    IEnumerator DynamicMaterialCor()
    {
        // Fades the instance material's ramp from baseTransp + 0.25 back to baseTransp over
        // maxFlashTime. For example, halfway through a 1-second flash the ramp is baseTransp +
        // 0.125. Afterwards the shared material is restored.
        dynamicMatCorRunning = true;
        flashTime = maxFlashTime;
        rend.material = matDybamic;

        while (flashTime > 0)
        {
            flashTime -= Time.deltaTime;

            transp = baseTransp + 0.25f * (flashTime / maxFlashTime);
            matDybamic.SetFloat(rampId, transp);

            yield return null;
        }
        rend.material = matStatic;
        dynamicMatCorRunning = false;
    }

    private void ActivateForceField(bool activate)
    {
        // Collapsing also zeroes hp and puts the scale at 90% of disableSize, so the next frame's
        // check keeps the field disabled.
        rend.enabled = activate;
        col.enabled = activate;
        forceFieldEnabled = activate;
        if (!activate)
        {
            targetForceFieldScale = disableSize * 0.9f;
            forceFieldScale = disableSize * 0.9f;
            hp = 0;
        }
    }

    private void OnDisable()
    {
        // Clearing the flag lets the next hit start a fresh flash coroutine instead of only
        // resetting a timer that no longer runs.
        if (dynamicMatCor != null)
        {
            StopCoroutine(dynamicMatCor);
        }
        StopAllCoroutines();
        dynamicMatCorRunning = false;
    }
}
