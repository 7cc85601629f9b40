/*
 * After 4 seconds of accumulated frame time, adds a gravity-driven Rigidbody with continuous
 * collision detection if none exists. An object that falls below y -100 is sent back to height 20
 * with upward velocity 10.
 */
using UnityEngine;

public class RigidBodyAdder : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	private float timer = 0;
	void Update()
	{
		timer += Time.deltaTime;
		if (timer < 4.0f) return;

		Rigidbody r = gameObject.GetComponent<Rigidbody>();
		if (r == null)
		{
			r = gameObject.AddComponent<Rigidbody>();
			r.useGravity = true;
			r.isKinematic = false;
			r.collisionDetectionMode = CollisionDetectionMode.Continuous;
		}

		if (gameObject.transform.position.y < -100f)
		{
			r.velocity = Vector3.up * 10;
			gameObject.transform.position = Vector3.up * 20f;
		}
	}
}
