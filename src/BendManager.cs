/*
 * Drives a light's x position (-8 to 8) and the bend curvature (70 to -70) from one value in [-1,
 * 1], also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BendManager : MonoBehaviour
{
    [Range(-1, 1)]
    public float value;

    public Transform m_Light;
    public BendControllerRadial m_BendController;

	public static BendManager Instance;

	void Awake()
	{
		Instance = this;
	}

    void Update()
    {
        float norm = (value + 1) / 2;

        m_Light.position = Vector3.Lerp(new Vector3(-8, m_Light.position.y, m_Light.position.z), new Vector3(8, m_Light.position.y, m_Light.position.z), norm);

        m_BendController.m_curvature = Mathf.Lerp(70, -70, norm);

        // Eases value toward a target that moves from -1 to 1 over five seconds and back over the
        // next five.
        value = Mathf.Lerp(value, Mathf.PingPong(Time.time / 5, 1) * 2 - 1, Time.deltaTime);
    }
}
