using UnityEngine;

public class LoadingAnimator : MonoBehaviour
{

	[Tooltip("Angular Speed in degrees per seconds")]
	public float speed = 180f; // Angular Speed in degrees per seconds
    private RectTransform myTransform;

    void Awake() {
        // cache it
        myTransform = GetComponent<RectTransform>();
    }

	void Update ()
	{
        // Scaling by deltaTime keeps the spin rate independent of frame rate.
        myTransform.Rotate (0, 0, speed * Time.deltaTime);
	}

}
