/*
 * Tracks only the target's z position each frame, keeping its own x and y.
 */
using UnityEngine;

public class ShadowFollower : MonoBehaviour
{
	public Transform target;

	void Update()
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, target.position.z);
	}
}
