using UnityEngine;

public class ParticleSystemSpeedController : MonoBehaviour
{
    ParticleSystem m_ParticleSystem;

    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        var m = m_ParticleSystem.main;
        // main is a struct wrapper that writes straight to the particle system. Speed follows the
        // game multiplier each frame.
        m.simulationSpeed = GameManager.Instance.SpeedMultiplier;
    }
}
