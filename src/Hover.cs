/*
 * Makes an object bob up and down on a sine wave, either through its NavMeshAgent's base offset or
 * by moving its transform height directly.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class Hover : MonoBehaviour
{
    public bool hover = true;
    public float hoverSpeed = 1f;
    public float hoverDiap = 0.5f;
    public float startY = 1.2f;

    private float currentLerpTime;
    private NavMeshAgent navMeshAgent;
    private NetworkAgent networkAgent;
    private float offset;
    private float targetOffset;
    private Vector3 targetPosition;
    private Transform myTransform;


    void Awake()
    {
        myTransform = GetComponent<Transform>();
    }

    void OnEnable()
    {
        currentLerpTime = 0f;

        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();

        // Without an agent, the object's own height one frame after enable becomes the centre of
        // the bob.
        if (navMeshAgent == null)
        {
            StartCoroutine(startHover());
        }
    }

    void Update()
    {
        if (!hover) { return; }

        currentLerpTime += Time.deltaTime * hoverSpeed;
        // The phase wraps after one full sine period of 2π, which at hoverSpeed 1 is about 6.3 s.
        if (currentLerpTime > Mathf.PI * 2f)
        {
            currentLerpTime = 0f;
        }

        offset = Mathf.Sin(currentLerpTime) * hoverDiap;
        // With startY 1.2 and hoverDiap 0.5, the target moves between 0.7 and 1.7.
        targetOffset = startY + offset;

        if (navMeshAgent != null && navMeshAgent.enabled)
        {
            // Lerping by Time.deltaTime closes only a fraction of the gap each frame, so the
            // height trails the target smoothly.
            navMeshAgent.baseOffset = Mathf.Lerp(navMeshAgent.baseOffset, targetOffset, Time.deltaTime);
        }
        else
        {
            targetPosition = new Vector3(myTransform.position.x, targetOffset, myTransform.position.z);

            myTransform.position = Vector3.Lerp(myTransform.position, targetPosition, Time.deltaTime);
        }
    }

    IEnumerator startHover()
    {
        yield return null;

        startY = transform.position.y;
    }
}
