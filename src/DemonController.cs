/*
 * Runs the chasing demon, whose z eases from 60 toward its start z as the game timer advances. It
 * spawns obstacle patterns and purchased powerups at its own z, and plays voice lines on
 * self-rescheduling timers. It also triggers a glitch flashback that temporarily swaps the player
 * character. Start records startZ, begins generation and subscribes to phase changes, while the
 * model and voices wait six seconds. Obstacles and powerups share one list so OnPlayerFall can
 * push them away and destroy them. A phase above 3 stops spawning, and any other phase change
 * clears the flashback flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarbeLor;
using Debug = UnityEngine.Debug;

public class DemonController : MonoBehaviour
{
    public AudioClip[] demonVoices;
    public AudioClip[] demonConversationVoices;
    public GameObject demonObject;

    public ObstacleGeneratePattern[] obstaclesGeneratePatterns;

    float startZ;

    public float fallExtraSpeed = 20;

    float realPosition;

    public static float distanceToPlayer
    {
        get
        {
            // Gives 0 when the demon sits at z 60 and 1 at startZ; e.g. startZ 20 and z 40 give
            // 0.5.
            return Mathf.InverseLerp(60, Instance.startZ, Instance.transform.position.z);
        }
    }
    float extraOffset;

    public AnimationCurve audioFadeCurve;

    List<Transform> obstacles = new List<Transform>();

    public static DemonController Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void Shout()
    {
        AudioManager.Play(demonVoices[UnityEngine.Random.Range(0, demonVoices.Length)]);
    }

    public bool flashback;
    public AudioClip glitchSound;
    float lastFlashbackTime;

    void Start()
    {
        startZ = transform.position.z;

        demonObject.SetActive(false);

        StartGeneratingObstacles();

        GameManager.Instance.OnPhaseChange += Instance_OnPhaseChange;

        GarbeLor.IEnumeratorTools.DelayedCall(() =>
        {
            demonObject.SetActive(true);

            PlayRandomDemonConversationSound();

            Invoke("PlayRandomDemonVoiceSound", UnityEngine.Random.Range(15f, 30f));

        }, new WaitForSeconds(6));
    }

    private void Instance_OnPhaseChange(int phase)
    {
        if(phase <= 3)
        {

            // Clearing the flag at end of frame lets Update start a new flashback in the new
            // phase.
            IEnumeratorTools.DelayedCall(() =>
            {
                flashback = false;
            }, new WaitForEndOfFrame());
        }
        else
            StopGeneratingObstacles();
    }

    IEnumerator GenerateObstacles()
    {
        yield return new WaitForSeconds(6);

        int forcePatternID = 0;

        while (true)
        {
            // Only patterns whose phase is at most the current game phase are eligible.
            var availablePatterns = obstaclesGeneratePatterns.ToList().FindAll((p) => { return GameManager.Instance.phase >= p.phase; });

            // A nonzero forced ID is 1-based, matching the PatternID set in OnValidate, so ID 1
            // picks element 0; 0 means a random eligible pattern.
            var pattern = forcePatternID == 0 ? availablePatterns[Random.Range(0, availablePatterns.Count)] : obstaclesGeneratePatterns[forcePatternID - 1];

            // Delays scale by half the overall speed multiplier, so a multiplier of 2 leaves them
            // unchanged.
            yield return new WaitForSeconds(pattern.delayBeforeStartingPattern * (GameManager.Instance.overallSpeedMultiplier / 2));

            for (int i = 0; i < pattern.quantity; i++)
            {
                // A fixed angle comes from rotations[i], which OnValidate keeps at quantity
                // entries.
                var newObstacle = Instantiate(pattern.prefab, new Vector3(0, 0, transform.position.z),
                    Quaternion.Euler(0, 0, pattern.randomizeRotation ? Random.Range(0f, 360f) : pattern.rotations[i]));

                obstacles.Add(newObstacle.transform);

                // Each spawned obstacle is untracked and destroyed 15 seconds after it appears.
                IEnumeratorTools.DelayedCall(() =>
                {
                    obstacles.Remove(newObstacle.transform);
                    Destroy(newObstacle);
                }, new WaitForSeconds(15));

                // E.g. delayBetweenSpawns 1 at multiplier 2 waits 1 × 1 × 1.5 + 0.1 = 1.6 seconds.
                yield return new WaitForSeconds(pattern.delayBetweenSpawns * (GameManager.Instance.overallSpeedMultiplier / 2) * 1.5f + .1f);
            }

            yield return new WaitForSeconds(pattern.cooldownDelayTillNextPattern * (GameManager.Instance.overallSpeedMultiplier / 2) * 1.5f + .1f);

            // The chosen pattern's forced follow-up sets the next pick; 0 returns to random
            // choice.
            forcePatternID = pattern.forceSpawnNextPatternByID;
        }
    }

    public void StartGeneratingObstacles()
    {
        // Random start index so powerup order differs each run; an empty purchase list gives 0 and
        // no powerup spawns.
        powerupIndex = Random.Range(0, SaveDataManager.Instance.saveData.powerupsPurchased.Count);
        StartCoroutine("GenerateObstacles");
        // The first powerup comes after 15 seconds, then one every 60.
        InvokeRepeating("GeneratePowerup", 15, 60);
    }
    public void StopGeneratingObstacles()
    {
        // Stopped by name because it was started by name; Unity's string overload only stops
        // coroutines started that way.
        StopCoroutine("GenerateObstacles");
        CancelInvoke("GeneratePowerup");

    }

    [SerializeField] PowerupController[] powerupPrefabs;
    int powerupIndex;
    int powerupPurchasedIndex;

    void GeneratePowerup()
    {
        if (SaveDataManager.Instance.saveData.powerupsPurchased.Count == 0)
            return;

        // Pre-increment means the first spawn uses the entry after the random start; e.g. three
        // purchases and start 1 give entries 2, 0, 1. Each entry indexes powerupPrefabs.
        powerupPurchasedIndex = SaveDataManager.Instance.saveData.powerupsPurchased[++powerupIndex % SaveDataManager.Instance.saveData.powerupsPurchased.Count];

        var newPowerup = Instantiate(powerupPrefabs[powerupPurchasedIndex], new Vector3(0, 0, transform.position.z),
                    Quaternion.Euler(0, 0, Random.Range(0f, 360f)));

        obstacles.Add(newPowerup.transform);

        IEnumeratorTools.DelayedCall(() =>
        {
            obstacles.Remove(newPowerup.transform);
            Destroy(newPowerup.gameObject);
        }, new WaitForSeconds(15));
    }

    void Update()
    {
        // Game timer 0 puts the target at z 60 and 1 puts it at startZ.
        realPosition = Mathf.Lerp(60, startZ, GameManager.Instance.normalizedGameTimer);

        extraOffset = Mathf.MoveTowards(extraOffset, 0, Time.deltaTime);

        // MoveTowards with a 50-unit cap, then Lerp by five times deltaTime, eases the demon
        // instead of snapping it.
        transform.position = Vector3.Lerp(transform.position, Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, transform.position.y, realPosition + extraOffset), 50), Time.deltaTime * 5);

        // Below 15% of the timer a flashback starts once; the flag blocks repeats until a phase
        // change clears it.
        if (GameManager.Instance.normalizedGameTimer < .15f && !flashback)
        {
            FlashBack();
        }

        if (!PlayerController.Instance.isPlayerMoving)
        { 
            // While the player is stopped in a fall animation, the offset grows by fallExtraSpeed
            // per second against the one-per-second decay.
            if (PlayerController.Instance.GetCurrentAnimationName == "Jump Fall" || PlayerController.Instance.GetCurrentAnimationName == "Run Fall")
                extraOffset += Time.deltaTime * fallExtraSpeed;
        }
    }

    void PlayRandomDemonVoiceSound()
    {
        var s = AudioManager.Play(demonVoices[UnityEngine.Random.Range(0, demonVoices.Length)]);

        // Any exception while setting up the fade is swallowed, so the reschedule below still
        // runs.
        try
        {
            IEnumeratorTools.Timer(s.clip.length, (timer) =>
            {
                s.volume = audioFadeCurve.Evaluate(timer);
            });
        }
        catch { }

        // Reschedules itself 15 to 30 seconds later; conversation lines below repeat every 5 to 20
        // seconds.
        Invoke("PlayRandomDemonVoiceSound", UnityEngine.Random.Range(15f, 30f));
    }
    void PlayRandomDemonConversationSound()
    {
        var s = AudioManager.Play(demonConversationVoices[UnityEngine.Random.Range(0, demonConversationVoices.Length)]);

        try
        {
            IEnumeratorTools.Timer(s.clip.length, (timer) =>
            {
                s.volume = audioFadeCurve.Evaluate(timer);
            });
        }
        catch { }

        Invoke("PlayRandomDemonConversationSound", UnityEngine.Random.Range(5f, 20f));
    }

    private void OnValidate()
    {
        for (int i = 0; i < obstaclesGeneratePatterns.Length; i++)
        {
            var p = obstaclesGeneratePatterns[i];

            // Quantity is clamped to at least 1, and PatternID becomes index plus one, leaving 0
            // free to mean random.
            p.quantity = Mathf.Max(p.quantity, 1);

            p.PatternID = i + 1;

            if (p.quantity != p.rotations.Count)
                if (p.quantity > p.rotations.Count)
                {
                    // Missing angles are padded with 0.
                    for (int j = p.rotations.Count; j < p.quantity; j++)
                        p.rotations.Add(0);
                }
                else
                {
                    // Trims from the end; e.g. 5 rotations with quantity 3 removes index 3 twice.
                    for (int j = p.rotations.Count; j > p.quantity; j--)
                        p.rotations.RemoveAt(p.quantity);
                }
        }
    }

    public void OnPlayerFall()
    {
        foreach (var ob in obstacles)
        {
            // Over one second, each tracked object is pushed 0.5 per callback away from z 0, then
            // untracked and destroyed.
            GarbeLor.IEnumeratorTools.Timer(1, (timer) =>
            {
                ob.position += new Vector3(0, 0, ob.position.z > 0 ? .5f : -.5f);
            }, new IEnumeratorTools.TimerOptions()
            {
                onFinishCall = () =>
                {
                    obstacles.Remove(ob);
                    Destroy(ob.gameObject);
                }
            });
        }
    }

    public void FlashBack()
    {
        // Allows at most one flashback per five seconds.
        if (Time.time < lastFlashbackTime + 5)
            return;

        lastFlashbackTime = Time.time;

        flashback = true;

        var imageEffect = CameraController.Instance.GetComponent<ImageEffectApplier>();

        // Playback starts at a random point at least five seconds before the clip ends. The audio
        // object is destroyed after two seconds, so the fade checks that it still exists.
        var s = AudioManager.Play(glitchSound, new AudioManager.AudioPlayOptions()
        {
            startTime = UnityEngine.Random.Range(0, glitchSound.length - 5)
        });

        try
        {
            IEnumeratorTools.Timer(s.clip.length, (t) =>
            {
                if (s)
                    s.volume = audioFadeCurve.Evaluate(t);
            });
            IEnumeratorTools.DelayedCall(() =>
            {
                Destroy(s.gameObject);
            }, new WaitForSeconds(2));
        }
        catch { }

        // The image effect and invincibility last for the two-second timer below.
        imageEffect.enabled = true;
        PlayerController.Instance.invinsible = true;
        IEnumeratorTools.Timer(2, (timer) =>
        {
            CameraController.Instance.Shake(.15f);
            // Only part of each 0.1 step of the timer value rerandomizes the shader offset within
            // -1 to 1, giving a flicker.
            if (timer % .1f < .05f)
                imageEffect.material.SetFloat("_Offset", UnityEngine.Random.value * 2 - 1);
        }, new IEnumeratorTools.TimerOptions()
        {
            onFinishCall = () =>
            {
                imageEffect.enabled = false;
                // On finish, the character for the current phase is restored if the player is
                // moving.
                if (PlayerController.Instance.isPlayerMoving)
                    PlayerController.Instance.SwitchCharacter(GameManager.Instance.phase);
                PlayerController.Instance.invinsible = false;
            }
        });

        // Before phase 3, the player shows the next phase's character for the duration of the
        // flashback.
        if (GameManager.Instance.phase < 3 && PlayerController.Instance.isPlayerMoving)
            PlayerController.Instance.SwitchCharacter(GameManager.Instance.phase + 1);
    }
}
