/*
 * Keeps a networked character in step across Photon clients by deciding whether this client
 * controls it, then sending each change either as a direct call or as an RPC. Awake caches sibling
 * components and sets localGame and localControl from offline mode, room state, demo mode and view
 * ownership. Half a second after Start, AutoSetCharacter applies default ids unless a buffered
 * SetCharacterRPC has already set the character up. Every tick, OnPhotonSerializeView streams
 * firing, health, weapon index, rotations, aim and sprint; which optional fields are written is
 * decided by flags fixed in Awake. Death goes through Destroy, which spawns a bonus pack once and
 * then runs CharacterDeath to score the kill and remove the object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implementing IPunObservable lets Photon call OnPhotonSerializeView when this component is
/// observed by the view.
/// </summary>
public class NetworkAgent : Photon.PunBehaviour, IPunObservable
{

    private GameObject prefab;
    private CharacterStats characterStats;
    private PlayerController playerController;
    private WeaponManager weaponManager;
    private CharacterCustomizer characterCustomizer;
    private AbilitiesManager abilityManager;
    private ForceFieldNetworked forceFieldNetworked;
    private MovingMetricsHelper movingMetricsHelper;
    private SpaceshipAnimationControl spaceshipAnimationControl;
    private ComponentFinder componentFinder;
    private ActionsController actionsController;
    private Ai ai;

    [SerializeField]
    private bool localControl = false;
    [SerializeField]
    private bool localGame = false;
    [SerializeField]
    private bool isPlayer = false;

    /// <summary>
    /// Only the Hacked setter changes this; while it is true, PlayerIdAi and TeamIdAi return the
    /// override values instead of the real ids.
    /// </summary>
    private bool hacked = false;
    private int teamIdAi = 1000;
    private int playerIdAi = 1000;
    private bool droneSetProtector = false;
    private int materialId = 0;
    private int damageTypeId = 0;


    /// <summary>
    /// Set in Start when this view is owned here and the character is a player, and cleared in
    /// OnDisable under the same condition.
    /// </summary>
    public static GameObject LocalPlayerInstance;

    /// <summary>
    /// 10000 is treated as "not yet assigned": AutoSetCharacter replaces it with -777 if no setup
    /// has arrived.
    /// </summary>
    [SerializeField]
    private int playerId = 10000;
    [SerializeField]
    private int teamId = 10000;

    [Space(10)]
    [SerializeField]
    private float currentHealth;
    [SerializeField]
    private float maxHealth;
    [SerializeField]
    private int activeVeaponNum = -10000;

    [SerializeField]
    private Quaternion bodyRotation = Quaternion.identity;
    [SerializeField]
    private Quaternion battlePlatformRotation = Quaternion.identity;
    [SerializeField]
    private float battlePlatformRotationAngle = 0f;
    [SerializeField]
    private float weaponPlatformVerticalRotation = 0f;
    [SerializeField]
    private float weaponPlatformHorizontalRotation = 0f;
    private float wpRotSpeed;
    [SerializeField]
    private bool shooting = false;
    [SerializeField]
    private bool sprint = false;
    private Vector3 directionV3 = new Vector3();
    [SerializeField]
    private float forceFieldScale = 1f;

    /// <summary>
    /// Recomputed on every write; on the receiving side it tells the reader whether the stats block
    /// follows in the stream.
    /// </summary>
    [SerializeField]
    private bool statsChanged = false;
    /// <summary>
    /// Set by OnPhotonPlayerConnected so the next written tick includes health and weapon even if
    /// they have not changed; cleared once they are sent.
    /// </summary>
    private bool newPlayerConected = false;

    /// <summary>
    /// Receiver-side memory so characterStats.UpdateHealth runs only when the received health
    /// really changes; -1 makes the first received value count as a change.
    /// </summary>
    [SerializeField]
    private float currentHealthLastTick = -1f;
    /// <summary>
    /// Writer-side copies of the last values sent, compared each tick to decide statsChanged.
    /// </summary>
    private float currentHealthPrev = -1f;
    private float maxHealthPrev = -1f;

    private float forceFieldScalePrev = -1f;

    /// <summary>
    /// Receiver-side memory so WeaponChange is called only when the received weapon index changes.
    /// </summary>
    private int activeVeaponNumLastTick = -1;
    private int activeWeaponNumPrev = -1;

    /// <summary>
    /// -1 means no target; any other value makes the stream carry the compensation vector instead
    /// of the two weapon platform angles.
    /// </summary>
    [SerializeField]
    private int lookAtTargetId = -1;
    [SerializeField]
    private Vector3 lookAtTargetIdCompensationV3 = Vector3.zero;

    public delegate void SendKillEnergyReward(int reward);
    /// <summary>
    /// Raised in UpdateScores when the local player is the killer, carrying the victim's reward
    /// score.
    /// </summary>
    public static event SendKillEnergyReward OnSendKillEnergyReward;

    /// <summary>
    /// Ensures SpawnBonus instantiates the bonus pack at most once per instance.
    /// </summary>
    private bool bonusSpawned = false;

    public int MaterialId
    {
        get { return materialId; }
    }
    public int LookAtTargetId
    {
        get { return lookAtTargetId; }
        set { lookAtTargetId = value; }
    }
    public float CurrentHealth
    {
        get { return currentHealth; }
        set { currentHealth = value; }
    }
    public float MaxHealth
    {
        get { return maxHealth; }
        set { maxHealth = value; }
    }
    public Vector3 LookAtTargetIdCompensationV3
    {
        get { return lookAtTargetIdCompensationV3; }
        set { lookAtTargetIdCompensationV3 = value; }
    }

    public Quaternion BodyRotation
    {
        get { return bodyRotation; }
        set { bodyRotation = value; }
    }

    public Quaternion BattlePlatformRotation
    {
        get { return battlePlatformRotation; }
        set { battlePlatformRotation = value; }
    }
    public float BattlePlatformRotationAngle
    {
        get { return battlePlatformRotationAngle; }
        set { battlePlatformRotationAngle = value; }
    }
    public float WeaponPlatformVerticalRotation
    {
        get { return weaponPlatformVerticalRotation; }
        set { weaponPlatformVerticalRotation = value; }
    }
    public float WeaponPlatformHorizontallRotation
    {
        get { return weaponPlatformHorizontalRotation; }
        set { weaponPlatformHorizontalRotation = value; }
    }
    public Vector3 DirectionV3
    {
        get { return directionV3; }
        set { directionV3 = value; }
    }
    public float WpRotSpeed
    {
        get { return wpRotSpeed; }
        set { wpRotSpeed = value; }
    }
    public int ActiveVeaponNum
    {
        get { return activeVeaponNum; }
        set
        {
            if (activeVeaponNum != value)
            {
                activeVeaponNum = value;
            }
        }
    }
    public float ForceFieldScale
    {
        get { return forceFieldScale; }
        set { forceFieldScale = value; }
    }
    public bool LocalControl
    {
        get { return localControl; }
    }

    public bool LocalGame
    {
        get { return localGame; }
    }

    public bool IsPlayer
    {
        get { return isPlayer; }
    }

    public bool Hacked
    {
        set { hacked = value; }
    }

    public int PlayerId
    {
        get { return playerId; }
        set { playerId = value; }
    }
    /// <summary>
    /// Returns the real playerId unless hacked is set; e.g. with playerId 3, playerIdAi 1000 and
    /// hacked true, the getter returns 1000.
    /// </summary>
    public int PlayerIdAi
    {
        get { 
            if(!hacked)
            {
                return playerId;
            }
            return playerIdAi;
        }
        set { playerIdAi = value; }
    }

    public int TeamId
    {
        get { return teamId; }
        set { teamId = value; }
    }

    public int DamageTypeId
    {
        get { return damageTypeId; }
        set { damageTypeId = value; }
    }

    /// <summary>
    /// Same switch as PlayerIdAi, but for the team id.
    /// </summary>
    public int TeamIdAi
    {
        get { 
            if(!hacked)
            {
                return teamId;
            }
            return teamIdAi;
        }
        set { teamIdAi = value; }
    }

    public bool Shooting
    {
        get
        {
            return shooting;
        }
        set
        {
            if (shooting != value)
            {
                shooting = value;
            }
        }
    }
    public bool Sprint
    {
        get { return sprint; }
        set
        {
            if (sprint != value)
            {
                sprint = value;
            }
        }
    }
    public ForceFieldNetworked ForceFieldNetworked
    {
        get { return forceFieldNetworked; }
        set { forceFieldNetworked = value; }
    }

    public void Awake()
    {
        // characterStats and componentFinder are dereferenced below without null checks, so both
        // must be on this object; the other components may be missing and are checked wherever
        // they are used.
        characterStats = GetComponent<CharacterStats>();
        playerController = GetComponent<PlayerController>();
        characterCustomizer = GetComponent<CharacterCustomizer>();
        abilityManager = GetComponent<AbilitiesManager>();
        weaponManager = GetComponent<WeaponManager>();
        movingMetricsHelper = GetComponent<MovingMetricsHelper>();
        spaceshipAnimationControl = GetComponent<SpaceshipAnimationControl>();
        componentFinder = GetComponent<ComponentFinder>();
        actionsController = GetComponent<ActionsController>();

        ai = GetComponent<Ai>();

        bonusSpawned = false;

        // Starts at the stat sheet's full health.
        currentHealth = characterStats.maxHealth;

        // These flags decide which optional fields OnPhotonSerializeView writes and reads, so the
        // writer and the reader must have the same set of parts or the stream falls out of order.
        if (componentFinder.body != null)
        {
            haveBody = true;
        }
        if (componentFinder.battlePlatform != null)
        {
            haveBattlePlatform = true;
        }
        if (componentFinder.ForceField() != null)
        {
            haveForceField = true;
            // Links the force field back to this agent so it can read the agent's state.
            forceFieldNetworked = componentFinder.forceField.GetComponent<ForceFieldNetworked>();
            if (forceFieldNetworked != null)
            {
                forceFieldNetworked.NetworkAgent = this;
            }
        }
        if (playerController != null)
        {
            haveSprintMode = true;
        }

        // Any client that is offline or outside a room treats the character as part of a local
        // game with no remote copies.
        if (PhotonNetwork.offlineMode || !PhotonNetwork.inRoom)
        {
            localGame = true;
        }
        else
        {
            localGame = false;
        }

        // In a local game this client controls every character; in a networked one only the owner
        // of the view does.
        if (LocalGame)
        {
            localControl = true;
        }
        else
        {
            localControl = photonView.isMine;
        }

        // Demo mode overrides both checks and gives local control.
        if (ObjectFinder.GetDemoMode())
        {
            localGame = true;
            localControl = true;
        }
    }

    void Start()
    {
        if (playerController != null)
        {
            // A character is a player when its PlayerController is enabled; in demo mode any
            // character that has a PlayerController counts.
            if (playerController.enabled || ObjectFinder.GetDemoMode())
            {
                isPlayer = true;
            }
        }
        if (photonView.isMine && IsPlayer)
        {
            LocalPlayerInstance = gameObject;
        }

        // Fallback setup if no SetCharacterRPC arrives within its delay.
        StartCoroutine(AutoSetCharacter());

        SceneManager.sceneLoaded += (scene, loadingMode) => { CalledOnLevelWasLoaded(scene.buildIndex); };
    }

    /// <summary>
    /// Only the owner switches between manual input and Ai, then broadcasts the new isPlayer with
    /// AllBuffered so clients that join later also receive it.
    /// </summary>
    public void ChangeControlMode(bool manual)
    {
        if (!photonView.isMine) return;

        if (playerController != null)
        {
            playerController.enabled = manual;
        }
        if (ai != null)
        {
            ai.enabled = !manual;
        }

        isPlayer = manual;
        if (localControl)
        {
            photonView.RPC("SetCharacterRPC", PhotonTargets.AllBuffered, IsPlayer, PlayerId, TeamId, DamageTypeId);
        }
    }

    /// <summary>
    /// Only scene-owned views change hands here, since the master client controls them; if this
    /// client's control is unchanged nothing happens.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);

        if (!photonView.isSceneView) return;

        if (localControl == PhotonNetwork.isMasterClient)
        {
            return;
        }
        localControl = PhotonNetwork.isMasterClient;
        if (PhotonNetwork.offlineMode || !PhotonNetwork.inRoom)
        {
            localGame = true;
        }
        else
        {
            localGame = false;
        }


        // The new controller resends character ids and material as buffered RPCs, then every
        // component re-evaluates its own control flag.
        if (localControl)
        {     
            photonView.RPC("SetCharacterRPC", PhotonTargets.OthersBuffered, IsPlayer, PlayerId, TeamId, DamageTypeId);
            photonView.RPC("SetCharacterDataRPC", PhotonTargets.OthersBuffered, materialId);
        }

        if (ai != null)
        {
            ai.CheckLocalControl();
        }
        if (characterStats != null)
        {
            characterStats.CheckLocalControl();
        }
        if (forceFieldNetworked != null)
        {
            forceFieldNetworked.CheckLocalControl();
        }
        if (movingMetricsHelper != null)
        {
            movingMetricsHelper.CheckLocalControl();
        }
        if (spaceshipAnimationControl != null)
        {
            spaceshipAnimationControl.ChackLocalControl();
        }
        if (weaponManager != null)
        {
            weaponManager.CheckLocalControl();
        }
    }

    private void CalledOnLevelWasLoaded(int level)
    {
    }

    /// <summary>
    /// Scene-owned views may have no owner, in which case this returns null.
    /// </summary>
    public string PlayerName()
    {
        if (photonView.owner != null)
        {
            return photonView.owner.NickName;
        }
        return null;
    }

    /// <summary>
    /// Waits 0.5 s so a buffered SetCharacterRPC can arrive first; if it has, isSetedUp is true and
    /// nothing is changed.
    /// </summary>
    protected IEnumerator AutoSetCharacter()
    {
        yield return new WaitForSeconds(0.5f);

        if (isSetedUp) yield break;

        // Unlike Awake, this only counts offline or demo mode as a local game, not being outside a
        // room.
        if (PhotonNetwork.offlineMode || ObjectFinder.GetDemoMode())
        {
            localGame = true;
        }
        else
        {
            localGame = false;
        }

        if (LocalGame)
        {
            localControl = true;
        }
        else
        {
            localControl = photonView.isMine;
        }

        // Still 10000 means no ids were ever given, so the character is set up as a non-player
        // with ids -777; this is a direct call that affects only this client.
        if (playerId == 10000)
        {

            SetCharacterRPC(false, -777, -777, 0);
        }
        else
        {
            SetCharacterRPC(isPlayer, playerId, TeamId, 0);
        }

    }

    private bool haveBody = false;
    private bool haveBattlePlatform = false;
    /// <summary>
    /// Limits CharacterWarningRPC to one send per instance.
    /// </summary>
    private bool warningDataSent = false;
    private bool haveForceField = false;
    private bool haveSprintMode = false;
    /// <summary>
    /// Set by the first SetCharacterRPC; weapon setup and damage type are applied only on that
    /// first call, later calls just update the ids.
    /// </summary>
    private bool isSetedUp = false;

    /// <summary>
    /// Only the controlling client may assign ids; in a networked game it sends them with
    /// AllBuffered, so it applies them to itself through the RPC as well.
    /// </summary>
    public void SetCharacter(int newPlayerId, int newTeamId, int charDamageType = 0)
    {
        if (!localControl)
            return;

        PlayerId = newPlayerId;
        TeamId = newTeamId;
        DamageTypeId = charDamageType;

        if (localGame)
        {
            SetCharacterRPC(IsPlayer, PlayerId, TeamId, charDamageType);
        }
        else
        {
            if (localControl)
            {
                photonView.RPC("SetCharacterRPC", PhotonTargets.AllBuffered, IsPlayer, PlayerId, TeamId, charDamageType);
            }
        }
    }

    /// <summary>
    /// Every Send method below except SendRewardRPC first checks that this client controls the
    /// character, and sends nothing in a local game because there are no remote copies; shots and
    /// actions go unbuffered to Others.
    /// </summary>
    public void SendShootRPC(bool _specialWeapon, int _weaponIndex, Quaternion _rot, Vector3 _pos, int _targetId = -1)
    {
        if (!localControl)
            return;

        if (localGame)
            return;

        photonView.RPC("ShootRPC", PhotonTargets.Others, _specialWeapon, _weaponIndex, _rot, _pos, _targetId);
    }

    /// <summary>
    /// Material, ability and weapon data use OthersBuffered so players who join later still receive
    /// the current loadout.
    /// </summary>
    public void SendSetCharacterDataRPC(int _materialId)
    {
        if (!localControl)
            return;

        if (localGame)
        {
            return;
        }
        photonView.RPC("SetCharacterDataRPC", PhotonTargets.OthersBuffered, _materialId);
    }


    public void SendAbilityDataRPC(int _abilityId)
    {
        if (!localControl) return;

        if (localGame) return;

        photonView.RPC("SetAbilityDataRPC", PhotonTargets.OthersBuffered, _abilityId);
    }

    public void SendSetWeaponDataRPC(int _id, int _barrelAttachmentId, int _laserSightId, int _targetingSystemId, int _ammoTypeId, int _materialId)
    {
        if (!localControl)
        {
            return;
        }

        if (localGame)
        {
            return;
        }
        photonView.RPC("SetWeaponDataRPC", PhotonTargets.OthersBuffered, _id, _barrelAttachmentId, _laserSightId, _targetingSystemId, _ammoTypeId, _materialId);
    }

    public void SendActionRPC(ActionsController.ActionType _actionType, float _actionTime, float _fireTime)
    {

        if (!localControl)
            return;

        if (localGame)
            return;

        photonView.RPC("ActionRPC", PhotonTargets.Others, (int)_actionType, _actionTime, _fireTime);
    }

    /// <summary>
    /// Has no control check and goes to every client; RewardRPC itself filters for the client whose
    /// player earned it.
    /// </summary>
    public void SendRewardRPC(int _reward)
    {
        photonView.RPC("RewardRPC", PhotonTargets.All, _reward);
    }

    /// <summary>
    /// Plays the animation locally first, then mirrors it to others; nothing is sent if there is no
    /// MovingMetricsHelper.
    /// </summary>
    public void SendAttackAnimationRPC()
    {
        if (!localControl) return;
        if (movingMetricsHelper != null)
        {
            movingMetricsHelper.PlayAttackAnimation();

            if (localGame) return;

            photonView.RPC("PlayAnimationRPC", PhotonTargets.Others);

        }
    }

    /// <summary>
    /// Sent when a remote copy receives a maxHealth that differs from its own computed value; only
    /// the owner reacts, by disconnecting.
    /// </summary>
    [PunRPC]
    public void CharacterWarningRPC()
    {
        if (photonView.isMine)
        {
            PhotonNetwork.Disconnect();
        }
    }

    [PunRPC]
    public void PlayAnimationRPC()
    {
        movingMetricsHelper.PlayAttackAnimation();
    }

    /// <summary>
    /// Updates ids and isPlayer on every call, but not DamageTypeId; a damage type of 0 or less
    /// leaves the stats' damage type unchanged.
    /// </summary>
    [PunRPC]
    public void SetCharacterRPC(bool newIsPlayer, int newPlayerId, int newTeamId, int charDamageTypeId)
    {
        
        PlayerId = newPlayerId;
        TeamId = newTeamId;
        isPlayer = newIsPlayer;

        if (forceFieldNetworked != null)
        {
            forceFieldNetworked.CheckLocalControl();
        }

        characterStats.SetSearhableCharacter();

        if (!isSetedUp)
        {
            if (weaponManager != null)
            {
                weaponManager.InitializePlayerWeaponManager(IsPlayer, false);
            }
            if (charDamageTypeId > 0)
            {
                characterStats.SetDamageType(charDamageTypeId);
            }
        }

        isSetedUp = true;
    }

    /// <summary>
    /// The action arrives as an int and is cast back to the enum; without an ActionsController,
    /// only Reload is handled, through the weapon manager.
    /// </summary>
    [PunRPC]
    public void ActionRPC(int _actionId, float _actionTime, float _fireTime)
    {
        if (actionsController != null)
        {
            actionsController.PerfromAction((ActionsController.ActionType)_actionId, true, _actionTime, _fireTime);
        }
        else
        {
            if (_actionId == (int)ActionsController.ActionType.Reload)
            {
                weaponManager.ReloadShootersNonPlayer();
            }
        }
    }

    [PunRPC]
    public void SetCharacterName(string name)
    {
    }

    /// <summary>
    /// Runs on every client, but only the one whose local PlayerSpawner.PlayerId equals this
    /// agent's PlayerId adds the reward to score and experience.
    /// </summary>
    [PunRPC]
    public void RewardRPC(int _reward)
    {
        if (PlayerId == PlayerSpawner.PlayerId)
        {
            ScoreManager.ChangeScore(_reward);
            PlayerSpawner.myScoreCounter.AddScore(_reward);
            CurrencyExpManager.ChangeExperienceCount(_reward);
        }
    }

    [PunRPC]
    public void TurnOnForceField()
    {
        if (characterStats != null)
        {
            characterStats.TurnOnForceField();
        }
    }

    /// <summary>
    /// Special shots go to the ability manager, which does not take the target id; normal shots go
    /// to the weapon manager.
    /// </summary>
    [PunRPC]
    public void ShootRPC(bool _special, int _weaponIndex, Quaternion _rot, Vector3 _pos, int _targetId)
    {
        if (_special)
        {
            if (abilityManager != null)
            {
                abilityManager.RecieveShootRPC(_weaponIndex, _rot, _pos);
            }
        }
        else
        {
            if (weaponManager != null)
            {
                weaponManager.RecieveShootRPC(_weaponIndex, _rot, _pos, _targetId);
            }
        }
    }

    [PunRPC]
    public void SetCharacterDataRPC(int _materialId)
    {
        materialId = _materialId;
        if (characterCustomizer != null)
        {
            characterCustomizer.SetCharacterModsRemote(_materialId);
        }
    }

    [PunRPC]
    public void SetAbilityDataRPC(int _abilityId)
    {
        if (abilityManager != null)
        {
            abilityManager.SpawnSpecialAbilityShooter(_abilityId);
        }
    }

    [PunRPC]
    public void SetWeaponDataRPC(int _id, int _barrelAttachmentId, int _laserSightId, int _targetingSystemId, int _ammoTypeId, int _materialId)
    {
        if (weaponManager != null)
        {
            weaponManager.SetWeaponRemote(_id, _barrelAttachmentId, _laserSightId, _targetingSystemId, _ammoTypeId, _materialId);
        }
    }

    /// <summary>
    /// In a networked game this runs on every client so each one scores the kill, but only the
    /// owner calls PhotonNetwork.Destroy, which removes the object everywhere.
    /// </summary>
    [PunRPC]
    public void CharacterDeath(int hitmanId)
    {

        if (characterStats != null)
        {
            characterStats.CharacterDeath();
        }

        UpdateScores(hitmanId);

        if (localGame)
        {
            // This is the inherited static Destroy(Object), not the Destroy(int) method of this
            // class.
            Destroy(gameObject);
        }
        else
        {
            if (photonView.isMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Reused by every ClientSpawn call, so they hold only the most recent spawn.
    /// </summary>
    GameObject spawnedObject;
    NetworkAgent spawnedObjectNetworkAgent;
    Ai spawnedObjectAi;
    CharacterCustomizer spawnedCharacterCustomizer;

    /// <summary>
    /// Spawns a networked object that takes this agent's player and team ids, applies its
    /// customisation, and sets whether its Ai acts as a protector.
    /// </summary>
    public GameObject ClientSpawn(string prefabName, bool setProtector, Vector3 pos, Quaternion rot)
    {
        if (!localControl) return null;

        spawnedObject = PhotonNetwork.Instantiate(prefabName, pos, rot, 0);
        spawnedObjectNetworkAgent = spawnedObject.GetComponent<NetworkAgent>();
        if (spawnedObjectNetworkAgent != null)
        {
            spawnedObjectNetworkAgent.SetCharacter(playerId, teamId, 0);
        }

        spawnedCharacterCustomizer = spawnedObject.GetComponent<CharacterCustomizer>();
        if (spawnedCharacterCustomizer != null)
        {
            spawnedCharacterCustomizer.SetCharacterMods();
        }
        
        spawnedObjectAi = spawnedObject.GetComponent<Ai>();
        if (spawnedObjectAi != null)
        {
            spawnedObjectAi.Protector = setProtector;
        }

        return spawnedObject;
    }

    /// <summary>
    /// Spawns the bonus first, then runs the death locally in a local game or sends it to all
    /// clients, but only from the controlling client.
    /// </summary>
    public void Destroy(int hitmanId)
    {
        SpawnBonus();

        if (localGame)
        {
            CharacterDeath(hitmanId);
        }
        else
        {
            if (localControl)
            {
                photonView.RPC("CharacterDeath", PhotonTargets.All, hitmanId);
            }
        }
    }

    void UpdateScores(int killerId)
    {
        // The reward is read from the victim's stats.
        int reward = characterStats.GetRewardScore();

        GameManager gm = ObjectFinder.GetGameManager();
        // The menu's demo battle scores nothing.
        if ((gm != null) && (gm.GameIsOver) || ObjectFinder.GetDemoMode())
        {
            return;
        }

        // Whenever the local player lands the kill, energy and experience are granted, whatever
        // the victim was.
        if (killerId == PlayerSpawner.PlayerId)
        {
            if (OnSendKillEnergyReward != null)
            {
                OnSendKillEnergyReward(characterStats.GetRewardScore());
            }
            CurrencyExpManager.ChangeExperienceCount(reward);
        }

        // For player victims the kill message is chosen from the local client's view: its own
        // frag, its own death, or someone else's kill.
        if (IsPlayer)
        {

            if (killerId == PlayerSpawner.PlayerId)
            {
                ScoreManager.ChangeScore(reward);
                PlayerSpawner.myScoreCounter.AddScore(reward);
                PlayerSpawner.myScoreCounter.AddKills(1);
                PhotonNetwork.player.AddScore(1);
                NetworkMsgVisualizer.ShowKillMessage(killerId, PlayerId, TeamId, KillMessage.KillMessageType.MyFrag);
            }
            else if (PlayerId == PlayerSpawner.PlayerId)
            {
                PlayerSpawner.myScoreCounter.AddKDeaths(1);
                // Killer ids at or below -777, the id AutoSetCharacter gives unassigned
                // characters, show a regular message instead of a frag by another player.
                if (killerId <= -777)
                {
                    NetworkMsgVisualizer.ShowKillMessage(killerId, PlayerId, TeamId, KillMessage.KillMessageType.Regular);
                }
                else
                {
                    NetworkMsgVisualizer.ShowKillMessage(killerId, PlayerId, TeamId, KillMessage.KillMessageType.MeFragged);
                }
            }
            else
            {
                NetworkMsgVisualizer.ShowKillMessage(killerId, PlayerId, TeamId, KillMessage.KillMessageType.Regular);
            }

            // Every client runs this, so only the master client updates the team score, which
            // makes the change happen once per death.
            if(PhotonNetwork.isMasterClient)
            {
                ObjectFinder.GetDirector().UpdateTeamScore(teamId, 1);
            }
        }
        else
        {
            // Non-player victims score only in these modes and only when they carry id -777; a
            // reward of 0 adds no kill, and the score changes by 0.
            if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Defence || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Single || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Training || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Survive)
            {
                if (PlayerId == -777)
                {
                    if (killerId == PlayerSpawner.PlayerId)
                    {
                        if (reward > 0)
                        {
                            PlayerSpawner.myScoreCounter.AddKills(1);
                        }
                        ScoreManager.ChangeScore(reward);
                        PlayerSpawner.myScoreCounter.AddScore(reward);             
                    }
                }
            }
            else if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.CoopAssault)
            {
                if (PlayerId == -777)
                {
                    if (killerId == PlayerSpawner.PlayerId)
                    {
                        PlayerSpawner.myScoreCounter.AddKills(1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The bonus spawner is looked up on the root object; bonusSpawned is set even when there is no
    /// spawner, so later calls do nothing.
    /// </summary>
    private void SpawnBonus()
    {
        BonusSpawner bonusSpawner = transform.root.GetComponent<BonusSpawner>();
        if (!bonusSpawned)
        {
            if (bonusSpawner != null)
            {
                List<GameObject> bonusInstances = bonusSpawner.GetBonusPack();
                if ((bonusInstances != null) && (bonusInstances.Count > 0))
                {
                    foreach (GameObject instance in bonusInstances)
                    {
                        if (instance != null)
                        {
                            // PhotonNetwork.Instantiate takes a prefab name, so each bonus must be
                            // loadable by that name; it appears for every client at this agent's
                            // position.
                            PhotonNetwork.Instantiate(instance.name, transform.position, transform.rotation, 0);
                        }
                    }
                }
            }

            bonusSpawned = true;
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        newPlayerConected = true;
    }

    /// <summary>
    /// Stopping coroutines also cancels a pending AutoSetCharacter if the object is disabled within
    /// its delay.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        if (photonView.isMine && IsPlayer)
        {
            LocalPlayerInstance = null;
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The write and read branches must send and take the same fields in the same order, under
        // the same have* flags.
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            stream.SendNext(shooting);


            // For example, if health drops from 100 to 80, the flag is true, health, max health,
            // force field scale and weapon are sent and the Prev values are updated; on the next
            // tick with no change, only false is sent.
            statsChanged = (newPlayerConected) || (currentHealthPrev != currentHealth) || (maxHealthPrev != maxHealth) || (forceFieldScalePrev != forceFieldScale) || (activeWeaponNumPrev != activeVeaponNum);
            stream.SendNext(statsChanged);
            if (statsChanged)
            {
                stream.SendNext(currentHealth);
                stream.SendNext(maxHealth);

                if (haveForceField)
                {
                    stream.SendNext(forceFieldScale);
                }
                stream.SendNext(activeVeaponNum);

                currentHealthPrev = currentHealth;
                maxHealthPrev = maxHealth;
                forceFieldScalePrev = forceFieldScale;
                activeWeaponNumPrev = activeVeaponNum;

                newPlayerConected = false;
            }

            // A body sends its full rotation plus the platform angle when it also has a battle
            // platform; a character with only a platform sends that platform's full rotation.
            if (haveBody)
            {
                stream.SendNext(bodyRotation);
                if (haveBattlePlatform)
                {
                    stream.SendNext(battlePlatformRotationAngle);
                }
            }
            else if (haveBattlePlatform)
            {
                stream.SendNext(battlePlatformRotation);
            }

            stream.SendNext(lookAtTargetId);
            if (lookAtTargetId != -1)
            {
                stream.SendNext(lookAtTargetIdCompensationV3);              
            }
            else
            {
                stream.SendNext(weaponPlatformHorizontalRotation);
                stream.SendNext(weaponPlatformVerticalRotation);                
            }

            if (haveSprintMode)
            {
                stream.SendNext(sprint);
            }
        }
        else
        {
            // Network player, receive data
            shooting = (bool)stream.ReceiveNext();

            statsChanged = (bool)stream.ReceiveNext();
            if (statsChanged)
            {
                currentHealth = (float)stream.ReceiveNext();
                maxHealth = (float)stream.ReceiveNext();
                if (haveForceField)
                {
                    forceFieldScale = (float)stream.ReceiveNext();
                }
                activeVeaponNum = (int)stream.ReceiveNext();

                // A remote player copy compares the received maxHealth with the value its own
                // stats compute; if both are positive and differ, e.g. 150 against 100, it sends
                // the warning once.
                if ((isPlayer) && (maxHealth != characterStats.CorrectedMaxHealth) && (characterStats.CorrectedMaxHealth > 0) && (maxHealth > 0) && (!warningDataSent))
                {
                    photonView.RPC("CharacterWarningRPC", PhotonTargets.Others);
                    warningDataSent = true;
                }
            }

            if (haveBody)
            {
                bodyRotation = (Quaternion)stream.ReceiveNext();
                if (haveBattlePlatform)
                {
                    battlePlatformRotationAngle = (float)stream.ReceiveNext();
                }
            }
            else if (haveBattlePlatform)
            {
                battlePlatformRotation = (Quaternion)stream.ReceiveNext();
            }

            lookAtTargetId = (int)stream.ReceiveNext();

            if (lookAtTargetId != -1)
            {
                lookAtTargetIdCompensationV3 = (Vector3)stream.ReceiveNext();
            }
            else
            {
                weaponPlatformHorizontalRotation = (float)stream.ReceiveNext();
                weaponPlatformVerticalRotation = (float)stream.ReceiveNext();
            }

            if (haveSprintMode)
            {
                sprint = (bool)stream.ReceiveNext();
            }

            // UpdateHealth is called with 0 so it only refreshes from the received health.
            if (currentHealthLastTick != currentHealth)
            {
                characterStats.UpdateHealth(0);
                currentHealthLastTick = currentHealth;
            }

            // Without a weapon manager the last-tick value is not updated, so the comparison stays
            // true.
            if ((activeVeaponNum != activeVeaponNumLastTick) && (weaponManager != null))
            {
                weaponManager.WeaponChange(activeVeaponNum);
                activeVeaponNumLastTick = activeVeaponNum;
            }


        }
    }

}
