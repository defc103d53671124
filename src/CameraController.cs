/*
 * Keeps one shared camera instance which, while the player moves, eases its local position toward
 * the start pose lifted by the bend value. In LateUpdate it adds a decaying random shake on top of
 * that frame's movement. Shake requests only raise the strength, and StartAnimatingWallAbove
 * briefly lowers and tilts the view.
 */
using UnityEngine;
using GarbeLor;

public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    public Transform target;

    public AnimationCurve objectAboveCurve;

    Vector3 extraOffset;

    Vector3 m_startLocalPosition;
    Vector3 m_shakeVelocity;

    float m_shakeValue;

    public bool isAnimatingWallAbove;

    private void Awake()
    {
        Instance = this;

        AssignReferences();
    }
    private void Start()
    {
        Initialize();
    }
    private void Update()
    {
        ManageMovement();
    }

    private void LateUpdate()
    {
        ManageShake();
    }

    void AssignReferences()
    {

    }
    void Initialize()
    {
        m_startLocalPosition = transform.localPosition;
    }

    void ManageShake()
    {
        if (!PlayerController.Instance.isPlayerMoving)
            return;

        transform.position += m_shakeVelocity;

        // Velocity damps and strength decays on unscaled time, so the fade rate does not depend on
        // Time.timeScale.
        m_shakeVelocity = Vector3.Lerp(m_shakeVelocity, Vector3.zero, Time.unscaledDeltaTime * 25);

        m_shakeVelocity += Random.onUnitSphere * m_shakeValue;
        m_shakeValue = Mathf.Lerp(m_shakeValue, 0, Time.unscaledDeltaTime * 5);
    }

    void ManageMovement()
    {
        if (!PlayerController.Instance.isPlayerMoving)
            return;

        // Lift is (dot(up, left × bend) + 1) × |bend|; e.g. bend 2 with up along world up gives
        // dot 0, so the lift is 2.
        transform.localPosition = Vector3.Slerp(transform.localPosition, m_startLocalPosition + extraOffset +
            Vector3.up * (Vector3.Dot(transform.up, Vector3.left * BendManager.Instance.value) + 1) * Mathf.Abs(BendManager.Instance.value), Time.unscaledDeltaTime * 50);
    }

    public void Shake(float value)
    {
        // Keeping the larger value means a weak shake never cuts short a stronger one already in
        // progress.
        if (m_shakeValue < value)
            m_shakeValue = value;
    }

    public void StartAnimatingWallAbove()
    {
        isAnimatingWallAbove = true;

        Quaternion startRotation = transform.localRotation;

        GarbeLor.IEnumeratorTools.Timer(.75f, (timer) =>
        {
            // Where the curve reaches 1, the offset is 4 units down and the pitch -20 degrees from
            // the rotation captured at the call.
            extraOffset = Vector3.down * 4 * objectAboveCurve.Evaluate(timer);
            transform.localRotation = Quaternion.Lerp(startRotation, startRotation * Quaternion.Euler(-20, 0, 0), objectAboveCurve.Evaluate(timer));

        }, new IEnumeratorTools.TimerOptions()
        {
            onFinishCall = () =>
            {
                isAnimatingWallAbove = false;
            }
        });
    }
}
