using UnityEngine;


/// <summary>
/// Set look uis on objects, each frame, user position must be setuped. 
/// Position update in LateUpdate queue.
/// </summary>
public class FollowUI : MonoBehaviour {

	public Transform target;  // Object that this label should follow
									
	private Transform myTransform;


	void Awake () {
		myTransform = transform;
	}
	
	
	/// <summary>
	/// LateUpdate runs after targets have moved this frame, so there is no one-frame lag. A null
	/// target throws.
	/// </summary>
	void LateUpdate () {
		myTransform.position = target.position;
	}
}
