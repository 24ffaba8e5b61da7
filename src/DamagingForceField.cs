/*
 * Derives from Bullet. While enabled, it pulses damage through SetDamage to every searchable
 * character within range, other than the field itself and those whose team equals myTeamId. The
 * range scales with the field: a local x scale of 3 and a shootDistance of 2 give a radius of 6.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamagingForceField : Bullet {

    public int myTeamId = -777;
    public float maxDamageCooldown = 1;

    private float distance;

    private Collider otherCol;

    private void Awake()
    {
        myTransform = transform;

    }

	void OnEnable () {

        StartCoroutine(DamageAllInCollider());

        // The Bullet team and player ids are set to -777, matching the default myTeamId.
        TeamId = -777;
        PlayerId = -777;

    }

    private IEnumerator DamageAllInCollider(){
        float damageCooldown = 0;

        for (; ; ) {

            damageCooldown += Time.deltaTime;

            // The check is strict, so the first pulse comes a frame or so after maxDamageCooldown
            // has passed, not on enable.
            if (damageCooldown > maxDamageCooldown) {

                DemageAllInCol();
                damageCooldown = 0;

            }

            yield return null;

        }

    }

    void DemageAllInCol(){
        

        hitDistance = myTransform.localScale.x * shootDistance;

        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++)
        {

            // Skips the field's own transform when it is registered as a searchable character.
            if (searchableCharacters[i].scTransform != myTransform){

                if (searchableCharacters[i].scTeamId != myTeamId) {

                    distance = Vector3.Distance(searchableCharacters[i].scTransform.position, myTransform.position);

                    if (distance < hitDistance)
                    {

                        otherCol = searchableCharacters[i].GetComponent<Collider>();

                        SetDamage(otherCol, myTransform.position, myTransform.position, 1, false, false, false);

                    }

                }

            }

        }


    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

}
