/*
 * Each enable starts a timer that drains the indicator fill from 1 to 0 over totalLifeTime and
 * then kills its own CharacterStats with 10000 ballistic damage. For example, with 5 s the fill is
 * 0.6 at 2 s. Disabling stops the timer, and enabling again restarts it from zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DroneSelfDestrucor : MonoBehaviour {
    public float totalLifeTime = 5f;
    private float lifeTime;
    public Image indicator;
    private CharacterStats cs;
    // Use this for initialization
    void OnEnable () {
        cs=GetComponent<CharacterStats>();
        StartCoroutine(Lifetime());
    }

    private void OnDisable() {
        StopAllCoroutines();
    }
    
    IEnumerator Lifetime () {
        lifeTime=0;
        if (indicator!=null) {
            indicator.fillAmount=1;
        }
        while(lifeTime< totalLifeTime) {
            if (indicator!=null) {
                indicator.fillAmount=(totalLifeTime-lifeTime)/totalLifeTime;
            }
            lifeTime+=Time.deltaTime;
            yield return null;
        }
        cs.TakeDamage(Bullet.DamageType.Ballistic, 10000, 1,transform.position,Vector3.zero, 0, 0, -777);
        yield break;
    }
}
