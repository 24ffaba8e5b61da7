/*
 * Sets up a weapon's barrel attachment, laser sight, targeting system, ammo type and body material
 * from five mod ids, turns the mods' stat bonuses into the Shooter's final damage, fire rate,
 * heat, recoil and distance, and merges the body and attachment meshes into one mesh. Both
 * SetShooter overloads cache sibling components on first use, then run ApplyWeaponMods.
 * ApplyWeaponMods resets the shooter, hides every mod object, swaps in any inspector test ids,
 * applies each part, and only then scales stats, bakes and reinitializes. The bonus fields and the
 * current attachment objects are state shared across those calls. The two structs carry a weapon's
 * saved mod ids and a list of them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class WeaponCustomizer : MonoBehaviour
{
    [Space(20)] public GameObject body;
    WeaponMod tempWeaponMod;
    /// <summary>
    /// The mod objects currently picked. Each Apply method hides its previous pick before choosing
    /// a new one, and BakeWeaponMesh merges whichever of these are non-null.
    /// </summary>
    GameObject barrelAttachment, laserSight, targetingSystem;
    WeaponDataModel weaponDataModel;
    AmmoTypeData ammoTypeData;
    Bullet.DamageType damageType;
    Shooter shooter;
    CharacterCustomizer characterCustomizer;
    ShooterBullet shooterBullet;
    ShooterBeam shooterBeam;
    Renderer budyRenderer;
    Material myMaterial, defaultMaterial;
    int weaponId;
    /// <summary>
    /// componentsFound makes FindComponents run once. demoMode is read there once and then
    /// suppresses bonus stats. meshBaked stops every bake after the first successful one.
    /// </summary>
    bool componentsFound, demoMode, meshBaked;

    /// <summary>
    /// A value of -1 leaves the passed id alone, and any other value replaces it in
    /// ApplyWeaponMods. For example, laserSightIdTest = 2 shows laser sight 2 whatever the saved
    /// data holds.
    /// </summary>
    public int barrelAttachmentsIdTest = -1, laserSightIdTest = -1, targetingSystemIdTest = -1, materialIdTest = -1, bulletTypeIdTest = -1;
    /// <summary>
    /// Each list is indexed by mod id. For barrel attachments and laser sights, index 0 and any id
    /// past the end mean no attachment. For targeting systems, index 0 is used if it holds an
    /// object.
    /// </summary>
    public List<WeaponMod> barrelAttachmentsMods = new List<WeaponMod>(), laserSightMods = new List<WeaponMod>(), targetingSystemMods = new List<WeaponMod>();
    public List<Material> customMaterials = new List<Material>();
    public List<AmmoTypeData> ammoTypeDataList = new List<AmmoTypeData>();
    public List<GameObject> meshesList = new List<GameObject>();
    /// <summary>
    /// Reused buffer of mesh pieces for CombineMeshes, cleared at the start of each bake attempt.
    /// </summary>
    List<CombineInstance> combines = new List<CombineInstance>();
    ModStatsModel tempModStats;

    /// <summary>
    /// Summed fractions from every applied mod. Only ApplyBulletType adds to distanceBonus.
    /// </summary>
    [SerializeField] float damageBonus;
    [SerializeField] float recoilBonus;
    [SerializeField] float fireRateBonus;
    [SerializeField] float overheatBonus;
    [SerializeField] float weightBonus;
    [SerializeField] float distanceBonus;

    /// <summary>
    /// Applies the given ids directly rather than the saved ones. Components are looked up on the
    /// first call of either overload.
    /// </summary>
    public void SetShooter(int barrelAttachmentId, int laserSightId, int targetingSystemId, int bulletTypeId, int materialId)
    {
        if (!componentsFound)
        {
            FindComponents();
        }
        ApplyWeaponMods(barrelAttachmentId, laserSightId, targetingSystemId, bulletTypeId, materialId);
    }
    public void SetShooter()
    {
        if (!componentsFound)
        {
            FindComponents();
        }
        // Reads the saved mod ids for this weapon. ba, ls, ts, aa and mt are passed in the order
        // barrel, laser, targeting, ammo, material.
        weaponDataModel = ItemUnlocksData.GetWeaponData(shooter.weaponId);
        ApplyWeaponMods(weaponDataModel.ba, weaponDataModel.ls, weaponDataModel.ts, weaponDataModel.aa, weaponDataModel.mt);
    }
    void ApplyWeaponMods(int barrelAttachmentId, int laserSightId, int targetingSystemId, int bulletTypeId, int materialId)
    {
        // Without a Shooter on this object nothing is applied.
        if (shooter == null)
        {
            return;
        }
        shooter.InitializeShooter();
        // Hides every mod object so that only those the Apply calls below switch on stay visible.
        ClearModel();

        if (barrelAttachmentsIdTest != -1)
            barrelAttachmentId = barrelAttachmentsIdTest;

        if (laserSightIdTest != -1)
            laserSightId = laserSightIdTest;

        if (targetingSystemIdTest != -1)
            targetingSystemId = targetingSystemIdTest;

        if (materialIdTest != -1)
            materialId = materialIdTest;

        if (bulletTypeIdTest != -1)
            bulletTypeId = bulletTypeIdTest;

        // Every Apply call below adds its part's stats into the bonus fields, so they start from
        // zero and must all run before ApplyShooterBonuses. ReinitializeStats comes last so the
        // shooter picks up the final values.
        damageBonus = recoilBonus = fireRateBonus = overheatBonus = weightBonus = distanceBonus = 0f;
        ApplyBulletType(bulletTypeId, true);
        ApplyBarrelAttachment(barrelAttachmentId, true);
        ApplyLaserSight(laserSightId, true);
        ApplyTargetingSystem(targetingSystemId, true);
        ApplyMaterial(materialId);

        ApplyShooterBonuses();

        BakeWeaponMesh();

        shooter.ReinitializeStats();
    }

    public void ApplyBulletType(int modId, bool _applyBonusStats)
    {
        if (shooter == null)
        {
            shooter = GetComponent<Shooter>();
        }
        if (shooterBullet == null)
        {
            shooterBullet = GetComponent<ShooterBullet>();
        }
        if (shooterBeam == null)
        {
            shooterBeam = GetComponent<ShooterBeam>();
        }
        // Ids 0 to 4 pick Ballistic, Fire, Frost, ArmorPiercing and Explosive. Any other id,
        // negatives included, gives Ballistic.
        if (modId == 0)
        {
            damageType = Bullet.DamageType.Ballistic;
        }
        else if (modId == 1)
        {
            damageType = Bullet.DamageType.Fire;
        }
        else if (modId == 2)
        {
            damageType = Bullet.DamageType.Frost;
        }
        else if (modId == 3)
        {
            damageType = Bullet.DamageType.ArmorPiercing;
        }
        else if (modId == 4)
        {
            damageType = Bullet.DamageType.Explosive;
        }
        else
        {
            damageType = Bullet.DamageType.Ballistic;
        }
        // Takes the first list entry with the chosen damage type. The ammoTypeData field keeps its
        // value between calls, so the fallback to the first entry only fires while no entry has
        // matched yet.
        for (int i = 0; i < ammoTypeDataList.Count; i++)
        {
            if (ammoTypeDataList[i].damageType == damageType)
            {
                ammoTypeData = ammoTypeDataList[i];
                break;
            }
        }
        if (ammoTypeData == null && ammoTypeDataList.Count > 0)
        {
            ammoTypeData = ammoTypeDataList[0];
        }
        if (ammoTypeData != null)
        {
            // Bullet shooters get a new bullet prefab, muzzle flash and particle settings. Only
            // when there is no ShooterBullet does a ShooterBeam get its beam replaced.
            if (shooterBullet != null)
            {
                shooterBullet.bulletPrefab = ammoTypeData.bulletPrefab;
                if (ammoTypeData.muzllzeFlashPrefab != null)
                {
                    shooter.ReplaceShootParticles(ammoTypeData.muzllzeFlashPrefab);
                }
                // Read after the replacement, so the modifier found is the one on the new muzzle
                // flash, configured with the ammo's damage type and flash scale.
                ParticleSystemModifier ParticleSystemModifier = shooter.ShootParticles.GetComponent<ParticleSystemModifier>();
                if (ParticleSystemModifier != null)
                {
                    ParticleSystemModifier.ApplyProperties(ammoTypeData.damageType, ammoTypeData.muzzleFlashScale);
                }
            }
            else if (shooterBeam != null)
            {
                shooterBeam.ReplaceStaticBullet(ammoTypeData.bulletPrefab);
            }            
        }
        // Ammo id 0 (Ballistic) adds no bonus. When called with false, only the visuals change.
        if (modId > 0 && !demoMode && _applyBonusStats)
        {
            // Bonus stats
            tempModStats = ItemsStatsContainer.GetModsStats(ItemUnlocksData.ModType.WeaponAmmoType, modId);
            damageBonus += tempModStats.damageBonus;
            recoilBonus += tempModStats.recoilBonus;
            fireRateBonus += tempModStats.fireRateBonus;
            overheatBonus += tempModStats.overheatBonus;
            weightBonus += tempModStats.weightBonus;
            distanceBonus += tempModStats.distanceBonus;
        }
    }
    public void ApplyBarrelAttachment(int modId, bool _applyBonusStats)
    {
        // The previous attachment is deactivated and hidden first, so a zero or out-of-range id
        // leaves none shown; the field still points at the hidden object.
        if (barrelAttachment != null)
        {
            barrelAttachment.GetComponent<WeaponMod>().Deactivate();
            barrelAttachment.SetActive(false);
        }        
        if (modId >= barrelAttachmentsMods.Count)
        {
            return;
        }
        if (modId < 1)
        {
            return;
        }
        // For example, modId 2 with four entries shows barrelAttachmentsMods[2], while modId 4 or
        // 0 returned above with nothing shown.
        barrelAttachment = barrelAttachmentsMods[modId].gameObject;
        barrelAttachment.SetActive(true);
        barrelAttachment.GetComponent<WeaponMod>().Activate();
        if (modId > 0 && !demoMode && _applyBonusStats)
        {
            // Bonus stats
            tempModStats = ItemsStatsContainer.GetModsStats(ItemUnlocksData.ModType.WeaponBarrelAttachment, modId);
            damageBonus += tempModStats.damageBonus;
            recoilBonus += tempModStats.recoilBonus;
            fireRateBonus += tempModStats.fireRateBonus;
            overheatBonus += tempModStats.overheatBonus;
            weightBonus += tempModStats.weightBonus;
        }
    }
    public void ApplyLaserSight(int modId, bool _applyBonusStats)
    {
        if (laserSight != null)
        {
            laserSight.GetComponent<WeaponMod>().Deactivate();
            laserSight.SetActive(false);
        }
        if (modId >= laserSightMods.Count)
        {
            return;
        }
        if (modId < 1)
        {
            return;
        }
        laserSight = laserSightMods[modId].gameObject;
        laserSight.SetActive(true);
        laserSight.GetComponent<WeaponMod>().Activate();

        // Registers the laser's LineRenderer with the character customizer, the same way
        // FindComponents registers the body renderer.
        LineRenderer laser = laserSight.GetComponentInChildren<LineRenderer>();
        if (characterCustomizer != null)
        {
            characterCustomizer.AddRenderersToCollection(false, laser);
        }
        if (modId > 0 && !demoMode && _applyBonusStats)
        {
            // Bonus stats
            tempModStats = ItemsStatsContainer.GetModsStats(ItemUnlocksData.ModType.WeaponLaserSight, modId);
            damageBonus += tempModStats.damageBonus;
            recoilBonus += tempModStats.recoilBonus;
            fireRateBonus += tempModStats.fireRateBonus;
            overheatBonus += tempModStats.overheatBonus;
            weightBonus += tempModStats.weightBonus;
        }
    }
    public void ApplyTargetingSystem(int modId, bool _applyBonusStats)
    {
        if (targetingSystem != null)
        {
            targetingSystem.GetComponent<WeaponMod>().Deactivate();
            targetingSystem.SetActive(false);
        }
        if (modId >= targetingSystemMods.Count)
        {
            return;
        }
        // Unlike barrel and laser, id 0 is allowed here, so an object at index 0 is shown, and a
        // null entry is skipped. Its stats are still only added for ids above 0.
        if (targetingSystemMods[modId] == null)
        {
            return;
        }
        targetingSystem = targetingSystemMods[modId].gameObject;
        targetingSystem.SetActive(true);
        targetingSystem.GetComponent<WeaponMod>().Activate();
        if (modId > 0 && !demoMode && _applyBonusStats)
        {
            // Bonus stats
            tempModStats = ItemsStatsContainer.GetModsStats(ItemUnlocksData.ModType.WeaponTargetingSystem, modId);
            damageBonus += tempModStats.damageBonus;
            recoilBonus += tempModStats.recoilBonus;
            fireRateBonus += tempModStats.fireRateBonus;
            overheatBonus += tempModStats.overheatBonus;
            weightBonus += tempModStats.weightBonus;
        }
    }
    public void ApplyMaterial(int modId)
    {
        // With custom materials set, the id indexes that list, and an id past the end gives null.
        // Without them, the material comes from the mod stats table. Either way a null result
        // falls back to the body's starting material.
        if (customMaterials.Count > 0)
        {
            if (modId >= customMaterials.Count)
            {
                myMaterial = null;
            }
            else
            {
                myMaterial = customMaterials[modId];
            }
        }
        else
        {
            myMaterial = ItemsStatsContainer.GetModsStats(ItemUnlocksData.ModType.WeaponMaterial, modId).material;
        }
        if (myMaterial == null)
        {
            myMaterial = defaultMaterial;
        }
        // budyRenderer is only set in FindComponents, so one of the SetShooter overloads must have
        // run before this.
        budyRenderer.material = myMaterial;
    }

    /// <summary>
    /// Only toggles the objects. WeaponMod.Deactivate is called by the Apply methods for their
    /// previous pick, not here.
    /// </summary>
    void ClearModel()
    {
        // Flush all attachmentsMods.
        for(int i = 0; i < barrelAttachmentsMods.Count; i++)
        {
            tempWeaponMod = barrelAttachmentsMods[i];
            if (tempWeaponMod != null)
            {
                tempWeaponMod.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < laserSightMods.Count; i++)
        {
            tempWeaponMod = laserSightMods[i];
            if (tempWeaponMod != null)
            {
                tempWeaponMod.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < targetingSystemMods.Count; i++)
        {
            tempWeaponMod = targetingSystemMods[i];
            if (tempWeaponMod != null)
            {
                tempWeaponMod.gameObject.SetActive(false);
            }
        }
    }

    void ApplyShooterBonuses()
    {
        if (demoMode)
        {
            return;
        }
        // Base stats come from the weapon's item entry by weaponId, so repeated calls never
        // compound bonuses on top of earlier results.
        ItemStatsModel itemStats = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Weapon, weaponId);
        // Bonuses are fractions on the base stats: with a base damage of 40 and damageBonus 0.25,
        // damage becomes 40 * 1.25 = 50. The fields hold what the Apply calls of this
        // ApplyWeaponMods added.
        shooter.damage = itemStats.damage * (1.0f + damageBonus);
        shooter.fireRate = itemStats.fireRate * (1.0f + fireRateBonus);
        shooter.shootHeat = itemStats.heat * (1.0f + overheatBonus);
        // Recoil is the one stat the bonus lowers: a base of 10 with recoilBonus 0.2 becomes 10 *
        // 0.8 = 8.
        shooter.recoilValues = itemStats.recoil * (1.0f - recoilBonus);
        shooter.distance = itemStats.distance * (1.0f + distanceBonus);
    }

    void BakeWeaponMesh()
    {
        // After a successful bake, later calls return here, so the merged mesh keeps the
        // attachments from that first bake.
        if (ObjectFinder.GetDemoMode() || meshBaked)
        {
            return;
        }

        // A bake that found no attachment left nothing baked: start over.
        meshesList.Clear();
        combines.Clear();
        meshesList.Add(body);
        if (barrelAttachment != null)
        {
            meshesList.Add(barrelAttachment);
        }
        if (laserSight != null)
        {
            meshesList.Add(laserSight);
        }
        if (targetingSystem != null)
        {
            meshesList.Add(targetingSystem);
        }

        // With only the body there is nothing to merge. meshBaked stays false, so a later call
        // with attachments still bakes.
        if (meshesList.Count == 1)
        {
            return;
        }
        
        if (ObjectFinder.GetDemoMode())
        {
            return;
        }

        // Multiplying the body's world-to-local matrix by each piece's local-to-world matrix puts
        // every vertex in the body's local space, so the merged mesh lines up when drawn through
        // the body's transform.
        Matrix4x4 myTransform = meshesList[0].transform.worldToLocalMatrix;

        for (int i = 0; i < meshesList.Count; i++)
        {
            MeshFilter meshFilter = meshesList[i].GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                Debug.LogError(meshesList[i] + "no meshfilter");
                // Returns without setting meshBaked, so the next ApplyWeaponMods tries the bake
                // again.
                return;
            }
            CombineInstance combine = new CombineInstance();
            combine.mesh = meshFilter.sharedMesh;
            combine.transform = myTransform * meshFilter.transform.localToWorldMatrix;
            combines.Add(combine);
            if (i > 0)
            {
                // The merged mesh now draws the attachments, so their own renderers are turned
                // off. The body's renderer at index 0 draws the result.
                meshFilter.GetComponent<MeshRenderer>().enabled = false;
            }
        }
        MeshFilter mf = meshesList[0].GetComponent<MeshFilter>();
        mf.sharedMesh = null;
        // A fresh Mesh replaces the body's shared mesh instead of receiving the merge itself, so
        // the source meshes used as input are left as they were.
        mf.sharedMesh = new Mesh();
        // Submeshes are merged into one and the matrices above are applied, giving a single
        // submesh drawn with the body renderer's material.
        mf.sharedMesh.CombineMeshes(combines.ToArray(), true, true);
        meshBaked = true;
    }

    void FindComponents()
    {
        shooter = GetComponent<Shooter>();
        shooterBullet = GetComponent<ShooterBullet>();
        shooterBeam = GetComponent<ShooterBeam>();
        // body must be assigned in the inspector. Its renderer's material at this moment becomes
        // the fallback for ApplyMaterial.
        budyRenderer = body.GetComponent<Renderer>();
        characterCustomizer = shooter.WeaponManager.GetComponent<CharacterCustomizer>();
        defaultMaterial = budyRenderer.material;
        // Demo mode and weapon id are read once here, so later changes to either are not seen by
        // this component.
        demoMode = ObjectFinder.GetDemoMode();
        weaponId = shooter.weaponId;
        if (characterCustomizer != null)
        {
            characterCustomizer.AddRenderersToCollection(false, budyRenderer);
        }
        componentsFound = true;
    }

}

[Serializable]
public struct WeaponDataModel
{
    public int id, unl, ba, ls, ts, aa, mt;
    public int[] bad, lsd, tsd, aad, mtd;

    /// <summary>
    /// Copies each argument into its field. The ids ba, ls, ts, aa and mt are what SetShooter
    /// applies, and the arrays are stored by reference as given.
    /// </summary>
    public WeaponDataModel(int _id, int _unl, int _barrelAttachment, int[] _bad, int _lasSight, int[] _lsd, int _targSyst, int[] _tsd, int _aa, int[] _aad, int _mt, int[] _mtd)
    {
        id = _id;
        unl = _unl;

        ba = _barrelAttachment;
        bad = _bad;

        ls = _lasSight;
        lsd = _lsd;

        ts = _targSyst;
        tsd = _tsd;

        aa = _aa;
        aad = _aad;

        mt = _mt;
        mtd = _mtd;

    }
}

public struct WeaponListContainer
{
    /// <summary>
    /// Holds the list passed in rather than a copy, so changes through either reference show in
    /// both.
    /// </summary>
    public List<WeaponDataModel> dataList;

    public WeaponListContainer(List<WeaponDataModel> _dataList)
    {
        dataList = _dataList;
    }
}
