/*
 * When enabled, waits prewarmTime, then turns its owner's character invisible for the rest of
 * totalLifeTime and switches its own GameObject off, which restores visibility. Awake finds the
 * owner's CharacterStats on the root object, OnEnable reads the owner's player id from it, and
 * SetInvisibility applies the state to every searchable character carrying that id: flag, health
 * slider, networked force field and materials. OnDisable stops the timer and undoes the effect, so
 * disabling the object early also ends invisibility.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvisibilityField : MonoBehaviour
{
    public Material invisibleMaterial;

    private CharacterCustomizer characterCustomizer;
    private ComponentFinder cf;
    private CharacterStats cs;
    private HealthSlider hs;
    private Transform forceFieldTransform;
    private SearchableCharacter searchableCharacter;
    private ForceFieldNetworked ffn;

    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();

    private float lifetime;
    public float totalLifeTime = 5.0f;
    public float prewarmTime = 0.5f;
    private int myPlayerId;

    void Awake()
    {
        characterCustomizer = transform.root.GetComponent<CharacterCustomizer>();

        cs = characterCustomizer.GetComponent<CharacterStats>();
    }

    void OnEnable()
    {
        // StartCoroutine runs the coroutine up to its first yield at once, so with a positive
        // prewarmTime the id below is set before SetInvisibility reads it.
        StartCoroutine(ForceFieldLifetime());

        myPlayerId = cs.MySearchableCharacter.scPlayerId;
    }

    protected System.Collections.IEnumerator ForceFieldLifetime()
    {
        lifetime = 0.0f;
        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        SetInvisibility(true);

        lifetime = 0.0f;
        // The second phase lasts only the remainder, so the whole field lives totalLifeTime: with
        // 5 and 0.5 that is 0.5 s of prewarm, then 4.5 s invisible.
        while (lifetime < totalLifeTime - prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        // Deactivating calls OnDisable, which turns invisibility off again.
        gameObject.SetActive(false);
    }

    private void SetInvisibility(bool isInvisible)
    {
        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            searchableCharacter = searchableCharacters[i];

            if (searchableCharacter.scPlayerId != myPlayerId)
            {
                continue;
            }

            searchableCharacter.IsInvisible = isInvisible;

            hs = searchableCharacter.GetComponent<CharacterStats>().HealthSlider;
            if (hs != null)
            {
                hs.SetInvisible(isInvisible);
            }

            cf = searchableCharacter.GetComponent<ComponentFinder>();
            if (cf != null)
            {
                forceFieldTransform = cf.ForceField();
                if (forceFieldTransform != null)
                {
                    ffn = forceFieldTransform.GetComponent<ForceFieldNetworked>();
                    if (ffn != null)
                    {
                        ffn.SetInvisible(isInvisible);
                    }
                }
            }

            characterCustomizer = searchableCharacter.GetComponent<CharacterCustomizer>();
            if (characterCustomizer != null)
            {
                if (isInvisible)
                    characterCustomizer.ChangeMaterials(invisibleMaterial, true);
                else
                    characterCustomizer.ResetMaterials();
            }
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();

        SetInvisibility(false);
    }
}
