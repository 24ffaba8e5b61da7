/*
 * Flags trigger contact: any enter sets it and any exit clears it, even while another collider
 * still overlaps.
 */
using UnityEngine;

public class CollisionChecker : MonoBehaviour {

    [SerializeField]
    private bool isInContact;

    public bool IsInContact
    {
        get { return isInContact; }
        set { isInContact = value; }
    }

	void Awake () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        isInContact = true;
    }

    void OnTriggerExit(Collider other)
    {
        isInContact = false;
    }

}
