/*
 * Each time this object is enabled, waits half a second of real time, unaffected by
 * Time.timeScale, then activates target if it is inactive.
 */
using UnityEngine;
using System.Collections;

public class EnablePause : MonoBehaviour 
{
    public GameObject target;

    void OnEnable ()
    {
        StartCoroutine(EnableCour());
    }

    IEnumerator EnableCour ()
    {
        float pauseTime = Time.realtimeSinceStartup + 0.5f;

        while (Time.realtimeSinceStartup < pauseTime) 
        {
            yield return null;
        }

        if (!target.activeSelf)
        {
            target.SetActive(true);
        }
    }
}
