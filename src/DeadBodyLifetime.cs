/*
 * After Initialize is called, a coroutine runs a dead body's short life. A frame later it turns
 * physics on for non-ragdoll bodies and applies an impulse. It disables a non-ragdoll body's
 * collider once maxPhysicsLifeTime has passed. At maxLifeTime it destroys a ragdoll outright, or
 * freezes any other body's rigidbody and hands the object to Recycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using Random = UnityEngine.Random;
public class DeadBodyLifetime : UnityEngine.MonoBehaviour {
	#region Variables
	public bool regdollBody;
	public Rigidbody rootRigidbody;
	/// <summary>
	/// Taken from this object in Awake; only switched on and off for bodies that are not ragdolls.
	/// </summary>
	private Collider rootColloder;

	/// <summary>
	/// Makes the collider switch-off in the loop happen once per life; LifeTime resets it to false
	/// at the start.
	/// </summary>
	private bool physicsIsOff;
	public float maxPhysicsLifeTime = 1.5f;
	public float maxLifeTime = 3;
	#endregion

	#region Place

	private void Awake()
	{
		if(rootRigidbody == null)
			rootRigidbody = GetComponent<Rigidbody>();

		rootColloder = GetComponent<Collider>();
	}

	#endregion

	#region Methods

	public void Initialize(Vector3 forceDirection)
	{
		StartCoroutine(LifeTime(forceDirection));
	}

	#endregion

	#region Coroutines

	IEnumerator LifeTime(Vector3 forceDirection)
    {
        // Waiting one frame puts the physics changes and the impulse after the frame in which
        // Initialize was called.
        yield return null;
        physicsIsOff = false;

        if (!regdollBody)
        {
            rootRigidbody.isKinematic = false;
            rootColloder.enabled = true;
        }

        if (forceDirection != Vector3.zero)
        { 
            // The direction times its own length rebuilds the same vector, e.g. (3,4,0) becomes
            // (0.6,0.8,0) times 5.
            rootRigidbody.AddForce(forceDirection.normalized * (forceDirection.magnitude), ForceMode.Impulse);
        }

        float lifetime = 0;

        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;

            if(lifetime > maxPhysicsLifeTime && !physicsIsOff)
            {
                physicsIsOff = true;
                if (!regdollBody)
                    rootColloder.enabled = false;
            }

            yield return null;
        }


        if (regdollBody)
        {
            Destroy(gameObject);
        }
        else
        {
            // The body is left kinematic and at rest before Recycle, so whatever receives it next
            // starts with no leftover motion.
            rootRigidbody.isKinematic = true;
            rootRigidbody.velocity = Vector3.zero;
            rootRigidbody.angularVelocity = Vector3.zero;

            gameObject.Recycle();
        }
    }

	#endregion
}
