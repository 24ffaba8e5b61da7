/*
 * Shows a product's price on the attached Text component. While the price is "?", Update starts a
 * coroutine that rewrites the label after one second of real time. The cooldown flag keeps at most
 * one such coroutine running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PriceHelper : MonoBehaviour
{
    public GameObject PurchaseManager;

    public string productId;
    private string price;

    private bool cooldown;
    float coolDownTime = 1f;

    void OnEnable () {
        GetComponent<Text>().text = price;
    }

    public void SetProductId(string id)
    {
        productId = id;
        GetComponent<Text>().text = price;
    }

    void Update ()
    {
        if (price == "?" && !cooldown)
        {
            StartCoroutine(waitCour());
        }
	}

    IEnumerator waitCour()
    {
        cooldown = true;

        // COUNTER
        float pauseEndTime = Time.realtimeSinceStartup + coolDownTime;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return null;
        }

        GetComponent<Text>().text = price;
        cooldown = false;
    }
}
