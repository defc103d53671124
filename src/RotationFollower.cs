/*
 * Copies the target's z rotation, unwrapped across full turns and scaled by multiplier.
 */
using UnityEngine;

public class RotationFollower : MonoBehaviour
{
	public float multiplier;

    public Transform target;

    int iterations;

    float lastRotationZ;

    void Start()
    {
    }
    void Update()
    {
	    // A jump of more than 180 degrees between frames counts as wrapping: 350 then 10 adds a
	    // turn, giving 370.
	    if (Mathf.Abs(lastRotationZ - target.eulerAngles.z) > 180)
		    iterations += target.eulerAngles.z > 180 ? -1 : 1;

	    lastRotationZ = target.eulerAngles.z;

	    transform.rotation = Quaternion.Euler(0, 0, (target.eulerAngles.z + 360 * iterations) * multiplier);
    }
}
