/*
 * Draws a jittering lightning bolt as a LineRenderer polyline in local space and redraws it every
 * maxLifeTime seconds while enabled. Each redraw bends the line along a fresh random parabola, and
 * every few redraws the object is turned to a new random tilt and heading. The colours and the
 * wait are applied in Awake, so later changes to those fields have no effect.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LightningEffect : MonoBehaviour
{
	public float maxLifeTime = 0.3f;

	public float shootDistance = 2f;

	public int NumberOfSegments = 9;

	public float Randomness = 0.01f;

	public float Radius = 10f;

	public Color StartColor = Color.white;

	public Color EndColor = Color.white;

	private int counter;

	private int maxCounter;

	private LineRenderer lr;

	private float hitDistance;

	private Vector3 endPoint;

	private WaitForSeconds rotateWait;

	private WaitForSeconds updateWait;

	private void Awake()
	{
		lr = GetComponent<LineRenderer>();
		lr.useWorldSpace = false;
		lr.startColor = StartColor;
		lr.endColor = EndColor;
		updateWait = new WaitForSeconds(maxLifeTime);
		counter = 0;
		maxCounter = 3;
	}

	private void OnEnable()
	{
		// Clearing first keeps a single redraw loop running if OnEnable is called again.
		StopAllCoroutines();
		StartCoroutine(UpdateLightning());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private void RotateLightning()
	{
		transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(25f, 45f), UnityEngine.Random.Range(0f, 360f), 0f);
	}

	private IEnumerator UpdateLightning()
	{
		while (true)
		{
			RenderLightning(shootDistance);
			counter++;
			// The first rotation comes after 4 redraws. After that it comes every 4 to 7 redraws,
			// because the integer Range(3, 7) yields 3 to 6 and the check is counter > maxCounter.
			if (counter > maxCounter)
			{
				RotateLightning();
				counter = 0;
				maxCounter = UnityEngine.Random.Range(3, 7);
			}
			yield return updateWait;
		}
	}

	private void RenderLightning(float dist)
	{
		lr.positionCount = NumberOfSegments;
		Vector2 randomValue = UnityEngine.Random.insideUnitCircle * Radius;
		for (int i = 1; i < NumberOfSegments - 1; i++)
		{
			float z = i * dist / (NumberOfSegments - 1);
			// The offset is a parabola that is zero at z = 0 and at z = dist and peaks at dist/2
			// with value randomValue * dist / 8. Example: dist 2 and x 4 at z = 1 give -4*1/4 +
			// 1*4/2 = 1.
			float x = -randomValue.x * z * z / (2f * dist) + z * randomValue.x / 2f;
			float y = -randomValue.y * z * z / (2f * dist) + z * randomValue.y / 2f;
			lr.SetPosition(i, new Vector3(x + UnityEngine.Random.Range(Randomness, -Randomness), y + UnityEngine.Random.Range(Randomness, -Randomness), z));
		}
		// The last point is pinned straight ahead at dist, so the bolt always ends on the axis
		// whatever the bend.
		lr.SetPosition(NumberOfSegments - 1, new Vector3(0f, 0f, dist));
	}
}
