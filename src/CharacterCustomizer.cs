/*
 * Swaps materials on an actor's renderers. FindComponents runs lazily before the first material
 * call: it caches sibling components, wraps each listed renderer in a RenderingObject, and maps
 * the actor type to the item and mod types used for lookups. A material id comes from unlock data
 * (SetCharacterMods) or from the caller (SetCharacterMaterial); both apply it locally and forward
 * it through NetworkAgent. SetCharacterModsRemote applies a received id without sending it again.
 * ChangeMaterials and ResetMaterials override and restore materials on every wrapper.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Copying this struct copies only the array reference, so copies share mtd.
/// </summary>
[System.Serializable]
public struct CharacterDataModel
{
    public int id;
    public int unl;
    public int mt;
    public int [] mtd;
    public CharacterDataModel(int _id, int _unl, int _mt, int[] _mtd)
    {
        id = _id;
        unl = _unl;
        mt = _mt;
        mtd = _mtd;

    }
}




public class CharacterCustomizer : MonoBehaviour {
    public List<Material> customMaterials = new List<Material>();

    //renderings
    public List<Transform> renderers;
    /// <summary>
    /// Wrappers created in AddRenderersToCollection; this component owns them and destroys them in
    /// OnDestroy.
    /// </summary>
    List<RenderingObject> renderingObjects = new List<RenderingObject>();
    RenderingObject ro;

    CharacterStats characterStats;
    NetworkAgent networkAgent;

    [SerializeField]
    Material defaultMaterialMesh;
    [SerializeField]
    int matcount = 0;

    ItemUnlocksData.ItemType itemType;
    int actorId;
    /// <summary>
    /// Starts at -1, so the first SetDefaultBodyMaterial call with any other id is applied.
    /// </summary>
    int activeMaterialId = -1;
    int materialId;
    int colorId;
    ModStatsModel materialTypeModel;
    ItemUnlocksData.ModType materialType;

    bool componentsFound;
    bool changeMatAfterInit = false;
    bool isLineRend = false;
  



    public Material DefaultMaterialMesh
    {
        get
        {
            // With no assigned default, falls back to the first listed renderer, so renderers
            // needs at least one entry.
            if (defaultMaterialMesh != null)
            {
                return defaultMaterialMesh;
            }
            else
            {
                return renderers[0].GetComponent<Renderer>().material;
            }
        }
    }
    public void SetCharacterMods() {
        if (!componentsFound) {
            FindComponents();
        }
        // Default actors get ItemType.None, which matches no case, so materialId keeps its
        // previous value.
        switch (itemType) {
            case ItemUnlocksData.ItemType.Character:
                materialId = ItemUnlocksData.GetCharacterData(actorId).mt;
                break;
            case ItemUnlocksData.ItemType.Drone:
                materialId = ItemUnlocksData.GetDroneData(actorId).mt;
                break;
            case ItemUnlocksData.ItemType.Vehicle:
                materialId = ItemUnlocksData.GetVehicleData(actorId).mt;
                break;
        }
        ApplyCharacterMods(materialId);
        if (networkAgent != null) {
            networkAgent.SendSetCharacterDataRPC(materialId);
        }
    }
    public void SetCharacterMaterial(int _materialId) { //called by script
        if (!componentsFound) {
            FindComponents();
        }
        materialId = _materialId;
        ApplyCharacterMods(materialId);
        if (networkAgent != null) {
            networkAgent.SendSetCharacterDataRPC(materialId);
        }
    }

    /// <summary>
    /// No RPC is sent here, so a received id is not echoed back to the network.
    /// </summary>
    public void SetCharacterModsRemote(int materialId) { //called by rpc
        if (!componentsFound) {
            FindComponents();
        }
        ApplyCharacterMods(materialId);
    }

    void ApplyCharacterMods(int materialId) {
        SetDefaultBodyMaterial(materialId);
    }

    public void SetDefaultBodyMaterial(int _modId)
    {

        if (_modId == activeMaterialId)
        {
            return;
        }

        if (characterStats.actorType == CharacterStats.ActorType.Default)
        {
            // An id past the end of customMaterials, or one whose slot is null, leaves the
            // previous default material in place.
            if (customMaterials.Count > _modId && customMaterials[_modId] != null)
            {
                defaultMaterialMesh = customMaterials[_modId];
            }
        }
        else
        {
            materialTypeModel = ItemsStatsContainer.GetModsStats(itemType, actorId, materialType, _modId);
            if (materialTypeModel != null)
                defaultMaterialMesh = materialTypeModel.material;
        }

        // Recorded even when no material was found, so a repeat of the same id is skipped rather
        // than retried.
        activeMaterialId = _modId;

        for (int i = 0; i < renderingObjects.Count; i++)
        {
            // Only wrappers added as controllable receive the new default; the others keep their
            // materials.
            if (renderingObjects[i].matManContollable)
            {
                renderingObjects[i].SetDefaultMaterial(defaultMaterialMesh);
            }
        }

    }


    public void ChangeMaterials(Material mat, bool forceDisableShadows)
    {
        for (int i = 0; i < renderingObjects.Count; i++)
        {
            renderingObjects[i].ChangeMaterial( mat, forceDisableShadows);
        }
    }
    //used for equipment prompt on character
    public void ChangeMaterialsSimple(Material _material) {
        // Bypasses the RenderingObject wrappers and sets each listed renderer's material directly.
        for (int i = 0; i < renderers.Count; i++) {
            renderers[i].GetComponent<Renderer>().material = _material;
        }
    }

    public void ResetMaterials()
    {
        for(int i = 0; i < renderingObjects.Count; i++)
        {
            renderingObjects[i].ResetMaterial();
        }
    }

    public void AddRenderersToCollection(bool matManContollable, Renderer renderer)
    {
        if (renderer == null)
        {
            return;
        }
        // Duplicates are rejected only for non-controllable renderers; a controllable one is
        // wrapped again on every call.
        if (!matManContollable)
        {
            for (int i = 0; i < renderingObjects.Count; i++)
            {
                if (renderingObjects[i].myRend == renderer)
                    return;
            }
        }

        matcount++;
        RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
        // Overwritten on each call and passed only to this renderer's wrapper.
        isLineRend = renderer.GetComponent<LineRenderer>() != null;
        ro.Initialize(matManContollable, renderer, null, colorId, isLineRend);
        renderingObjects.Add(ro);
    }

    void FindComponents() {
        networkAgent = GetComponent<NetworkAgent>();
        characterStats = GetComponent<CharacterStats>();
        // Computed before the renderer loop below because each new wrapper receives this id.
        colorId = Shader.PropertyToID("_Color");
        actorId = characterStats.actorId;
        
        for (int i = 0; i < renderers.Count; i++) {
            AddRenderersToCollection(true, renderers[i].GetComponent<Renderer>());
        }

        switch (characterStats.actorType) {
            case CharacterStats.ActorType.Default:
                materialType = ItemUnlocksData.ModType.WeaponMaterial;
                itemType = ItemUnlocksData.ItemType.None;
                break;
            case CharacterStats.ActorType.Character:
                materialType = ItemUnlocksData.ModType.CharacterMaterial;
                itemType = ItemUnlocksData.ItemType.Character;
                break;
            case CharacterStats.ActorType.Drone:
                materialType = ItemUnlocksData.ModType.DroneMaterial;
                itemType = ItemUnlocksData.ItemType.Drone;
                break;
            case CharacterStats.ActorType.Vehicle:
                materialType = ItemUnlocksData.ModType.VehicleMaterial;
                itemType = ItemUnlocksData.ItemType.Vehicle;
                break;
            // An unlisted actor type leaves the item and mod types at their previous values.
            default:
                break;
        }
        componentsFound = true;
    }

    void OnDestroy()
    {
        // Wrappers come from ScriptableObject.CreateInstance and are not destroyed with this
        // component, so each is destroyed explicitly.
        for (int i = 0; i < renderingObjects.Count; i++)
        {
            Destroy(renderingObjects[i]);
        }
        renderingObjects.Clear();
    }
}
/// <summary>
/// The constructor stores the given list reference rather than a copy.
/// </summary>
public struct CharacterListContainer
{
    public List<CharacterDataModel> dataList;
    public CharacterListContainer(List<CharacterDataModel> _dataList)
    {
        dataList = _dataList;
    }

}
