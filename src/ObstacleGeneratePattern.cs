/*
 * Serializable settings for one obstacle spawning pattern, read by the demon's generator;
 * OnValidate rewrites PatternID as list index plus one and keeps rotations at quantity entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObstacleGeneratePattern
{
    public int PatternID;
    public GameObject prefab;
    public int quantity;

    [Space(15)]
    [Range(1, 3)]
    public int phase = 1;

    public float delayBeforeStartingPattern;

    public float cooldownDelayTillNextPattern;

    [Tooltip("Leave 0 to randomize\nSelect next pattern by ID")]
    public int forceSpawnNextPatternByID;

    public float delayBetweenSpawns;

    public bool randomizeRotation;
    public List<float> rotations = new List<float>();
}
