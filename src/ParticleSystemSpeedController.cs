/*
 * Each frame sets the sibling particle system's simulation speed to the game's speed multiplier.
 */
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
        var main = m_ParticleSystem.main;
        main.simulationSpeed = GameManager.Instance.SpeedMultiplier;
    }
}
