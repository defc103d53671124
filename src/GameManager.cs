/*
 * Runs a timed three-phase run and its stops and restarts. Play starts music, the UI and the
 * player, and six seconds later marks the game as running. From then on ManageGameplay counts a
 * 90-second timer down in each phase, raises speed and fires OnPhaseChange, then starts a win
 * sequence after phase 3. Update adds score from the distances reported by DemonController and
 * AlienController, steers the look-back camera pivot and the whisper volume, and tints lights and
 * renderers. PlayerFall and PlayerStandUp ramp speed down and up, GameOver and
 * WatchVideoToContinue stop and resume play through isGameRunning and isPlayerDead, and other
 * scripts reach all of it through the static Instance set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarbeLor;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// True only on Android and iPhone players.
    /// </summary>
    public static bool IsTouch => Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    public static GameManager Instance;


    /// <summary>
    /// Starts with an empty handler, which is why WatchVideoToContinue invokes it without the null
    /// check that OnPhaseChange gets.
    /// </summary>
    public event System.Action OnWatchedVideoToContinue = () => { };
    public event System.Action<int> OnPhaseChange;
    public GameObject enemies;
    public GameObject player;
    public GameObject pausePanelUI;
    public GameObject gamePanelUI;
    public GameObject watchAdToContinue;
    public Light[] environmentLights;
    public Renderer[] renderers;
    /// <summary>
    /// Filled in Awake at the same indexes as renderers, so Update can multiply each renderer's
    /// first colour by the current tint instead of compounding tints frame after frame.
    /// </summary>
    private List<Color> renderersStartColors = new List<Color>();
    public Color[] environmentColors;
    public GameObject gameMusic;
    public GameObject menuMusic;

    public static bool inTutorial;

    public Vector2 speed;

    /// <summary>
    /// Runs from 1 at the start of a phase down to 0 at its end, because ManageGameplay sets it to
    /// GameTimer / 90.
    /// </summary>
    [Range(0, 1)]
    public float normalizedGameTimer;
    public Transform cameraLookBackPivot;

    public AudioClip aliensWhisperingSound;

    public float cameraLookingAwayVolume = 0.2f;
    public float cameraLookingAtAliensVolume = 1f;

    /// <summary>
    /// Set every running frame by ManageGameplay, so any other value written here lasts only while
    /// the game is not running or is paused.
    /// </summary>
    public float overallSpeedMultiplier = 1f;
    private float speedMultiplier = 1f;

    public bool isGameRunning = false;
    private bool isPlayerDead;
    private AudioSource aliensWhispering;

    public bool isPaused;
    public Text audioToggleText;

    /// <summary>
    /// Multiplies the private factor by overallSpeedMultiplier, and the setter changes only the
    /// private factor. For example, a private factor of 0.5 with an overall multiplier of 2 reads
    /// as 1, which lets PlayerFall and PlayerStandUp ramp speed without touching the phase-driven
    /// part.
    /// </summary>
    public float SpeedMultiplier
    {
        get => speedMultiplier * overallSpeedMultiplier;
        set => speedMultiplier = value;
    }

    void Awake()
    {
        Instance = this;
        Time.timeScale = 1;
        Application.targetFrameRate = 60;

        // Reading .material gives each renderer its own material instance, so the later tinting
        // changes only these renderers.
        for (int i = 0; i < renderers.Length; i++)
        {
            renderersStartColors.Add(renderers[i].material.color);
        }
    }


    private void Start()
    {
        audioToggleText.text = "AUDIO " + (SaveDataManager.Instance.saveData.Sound ? "ON" : "OFF");
    }

    public GameObject goLeft,
        goRight,
        swipeUp,
        swipeDown;

    /// <summary>
    /// Shows the four prompts one at a time, and each stays up until its input arrives. The
    /// 1-second gaps use real time, so they still pass while slow motion or pause changes
    /// Time.timeScale.
    /// </summary>
    IEnumerator TutorialIterations()
    {
        inTutorial = true;
        goLeft.SetActive(true);
        yield return new WaitUntil(() => PlayerController.Instance.horizontalInput < -.5f);
        goLeft.SetActive(false);
        yield return new WaitForSecondsRealtime(1);

        goRight.SetActive(true);
        yield return new WaitUntil(() => PlayerController.Instance.horizontalInput > .5f);
        goRight.SetActive(false);
        yield return new WaitForSecondsRealtime(1);

        swipeUp.SetActive(true);
        yield return new WaitUntil(() =>
            InputManager.CurrentSwipeDirection == SwipeDirection.Up || Input.GetKey(KeyCode.W));
        swipeUp.SetActive(false);
        yield return new WaitForSecondsRealtime(1);

        swipeDown.SetActive(true);
        yield return new WaitUntil(() =>
            InputManager.CurrentSwipeDirection == SwipeDirection.Down || Input.GetKey(KeyCode.S));
        swipeDown.SetActive(false);
        yield return new WaitForSecondsRealtime(1);

        inTutorial = false;
        // Cleared only after all four steps, so a run quit mid-tutorial shows it again next time.
        SaveDataManager.Instance.saveData.showTutorial = false;
    }

    public AnimationCurve rotatingCurve;
    public void Play()
    {
        // The tutorial runs alongside the normal start and does not hold back the delayed start
        // below.
        if (SaveDataManager.Instance.saveData.showTutorial)
        {
            StartCoroutine(TutorialIterations());
        }

        AdvertisementManager.OnPressPlay();

        // ManageGameplay and scoring stay idle until this fires six seconds after Play, so the
        // timer does not tick during the intro.
        IEnumeratorTools.DelayedCall(() =>
        {
            aliensWhispering = AudioManager.Play(aliensWhisperingSound,
                new AudioManager.AudioPlayOptions() { loop = true, volume = cameraLookingAwayVolume });
            isGameRunning = true;
        }, new WaitForSeconds(6));


        // This ramp finishes within one second, well before the game counts as running, after
        // which ManageGameplay overwrites the multiplier.
        IEnumeratorTools.Timer(1, (timer) => { overallSpeedMultiplier = Mathf.Lerp(0.75f, 1.6f, timer); });

        gameMusic.SetActive(true);
        menuMusic.SetActive(false);

        // Goes through the property, so the on-screen timer shows 90 at once.
        GameTimer = 90f;
        PlayerController.Instance.isPlayerMoving = true;
        EnvironmentSoundManager.Instance.Play();

        GameUIManager.Instance.Play();
        enemies.SetActive(true);
        player.SetActive(true);
    }

    void Update()
    {
        if (aliensWhispering)
        {
            // Away from the aliens, the target works out to cameraLookingAwayVolume + (1 − d/95) ×
            // (1 − cameraLookingAwayVolume), with d clamped to 0–95. With the defaults, d = 0
            // gives 1, d = 47.5 gives 0.6, and d ≥ 95 gives 0.2. Lerping by Time.deltaTime moves
            // the volume only part of the way toward the target each frame.
            aliensWhispering.volume = Mathf.Lerp(aliensWhispering.volume,
                lookBack
                    ? cameraLookingAtAliensVolume
                    : cameraLookingAwayVolume + (Mathf.Lerp(-95, 0, AlienController.distanceToPlayer / 95f) /
                                                 -95f * (1 - cameraLookingAwayVolume)), Time.deltaTime);
        }

        if (DemonController.Instance != null && isGameRunning && !isPaused)
        {
            // Adds (demon distance + 1) × alien distance / 95 each frame, doubled in phase 2 and
            // quadrupled from phase 3. For example, a demon distance of 9, an alien distance of 95
            // and phase 2 add 10 × 1 × 2 = 20.
            SaveDataManager.Instance.saveData.Score += ((DemonController.distanceToPlayer + 1f) * AlienController.distanceToPlayer / 95f) * (phase == 1 ? 1 : phase == 2 ? 2 : 4);
        }

        cameraLookBackPivot.localRotation = Quaternion.Lerp(cameraLookBackPivot.localRotation,
            lookBack ? Quaternion.Euler(0, 180, 0) : Quaternion.identity, Time.deltaTime * 5);

        // Only while the player is stopped and looking back does the pivot slide to z = 15,
        // keeping its height. Otherwise it eases back to z = 0.
        if (!PlayerController.Instance.isPlayerMoving && lookBack)
        {
            cameraLookBackPivot.localPosition = Vector3.Lerp(cameraLookBackPivot.localPosition,
                new Vector3(0, cameraLookBackPivot.localPosition.y, 15), Time.deltaTime * 2);
        }
        else
        {
            cameraLookBackPivot.localPosition = Vector3.Lerp(cameraLookBackPivot.localPosition,
                new Vector3(0, cameraLookBackPivot.localPosition.y, 0), Time.deltaTime * 2);
        }

        // Tinting stops in phase 3, which keeps the last colours. Phase 1 samples from 0 to 1/3 and
        // phase 2 from 1/3 to 2/3. Example: phase 1 with timer 0.5 samples at 0.5/3 − 0.00001 ≈ 0.1667.
        if (phase < 3)
        {
            for (int i = 0; i < environmentLights.Length; i++)
            {
                environmentLights[i].color =
                    GarbeLor.LerpTools.ColorLerpArray(environmentColors, (phase - normalizedGameTimer) / 3 -
                                                                              0.00001f);
            }


            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material.color = renderersStartColors[i] *
                                              GarbeLor.LerpTools.ColorLerpArray(environmentColors,
                                                  (phase - normalizedGameTimer) / 3 -
                                                  0.00001f);
            }
        }

        if (isPlayerDead)
        {
            // This decay holds because GameOver clears isGameRunning, so ManageGameplay returns
            // early and no longer overwrites the multiplier.
            overallSpeedMultiplier = Mathf.Lerp(overallSpeedMultiplier, 0, Time.deltaTime * 3);
        }

        ManageGameplay();
    }

    /// <summary>
    /// Ignores the focused value, so both losing and regaining focus pause a run in progress. Menu
    /// music being inactive is taken as being in a run.
    /// </summary>
    private void OnApplicationFocus(bool focused)
    {
        if (!menuMusic.activeSelf)
        {
            if (!isPaused)
            {
                TogglePause(true);
            }
        }
    }


    public int phase = 1;

    private void ManageGameplay()
    {
        if (!isGameRunning || isPaused) return;

        // Speed grows as the phase timer drains and jumps by 0.65 per phase. In phase 1 it goes
        // from 1.6 × 1.15 = 1.84 at the start to 2.6 × 1.15 = 2.99 at the end, and phase 2 starts
        // at 2.25 × 1.15 = 2.5875.
        overallSpeedMultiplier = (1.6f + (1-normalizedGameTimer) + (phase - 1) * 0.65f ) * 1.15f;
        // Unscaled time keeps phases 90 real seconds long even while slow motion halves
        // Time.timeScale.
        GameTimer -= Time.unscaledDeltaTime;
        normalizedGameTimer = GameTimer / 90;

        if (GameTimer <= 0)
        {
            GameTimer = 90;
            normalizedGameTimer = GameTimer / 90;
            phase++;

            // Phase 3 running out moves phase to 4, which ends the run as a win. OnPhaseChange
            // below still fires with 4.
            if (phase > 3)
            {
                isGameRunning = false;
                DemonController.Instance.enabled = false;
                DemonController.Instance.StopGeneratingObstacles();
                PlayerController.Instance.DisableShadows();

                IEnumeratorTools.DelayedCall(() =>
                {
                    GameUIManager.Instance.Win();
                    DemonController.Instance.Shout();
                }, new WaitForSeconds(2));

                // Lerps from the current fog toward white and toward a fog end distance of 0 a
                // little each frame for 4 seconds, so the screen whites out before the win UI
                // settles.
                IEnumeratorTools.Timer(4, (timer) =>
                {
                    RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, Color.white, Time.deltaTime * 2);
                    RenderSettings.fogStartDistance = Mathf.Lerp(RenderSettings.fogStartDistance, -10, Time.deltaTime);
                    RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, 0, Time.deltaTime);
                });
            }

            if(OnPhaseChange != null)
                OnPhaseChange(phase);
        }
    }

    public void ToggleLookBack(bool state)
    {
        // Ignored while more than 88 seconds remain, that is, the first 2 seconds of a phase or of
        // the restart after PlayerFall.
        if (gameTimer > 88)
            return;

        lookBack = state;
    }

    /// <summary>
    /// Starts true, so the camera pivot faces back until the first toggle.
    /// </summary>
    public bool lookBack = true;

    /// <summary>
    /// Restarts the current phase's 90-second countdown and forces the camera to look back. It then
    /// ramps SpeedMultiplier from 1 to 0 over a second and ends the look-back when that ramp
    /// finishes.
    /// </summary>
    public void PlayerFall()
    {
        GameTimer = 90;
        lookBack = true;

        try
        {
            DemonController.Instance.OnPlayerFall();
            IEnumeratorTools.DelayedCall(() => { DemonController.Instance.flashback = false; },
                new WaitForEndOfFrame());
            IEnumeratorTools.Timer(1, (timer) => { SpeedMultiplier = 1 - timer; },
                new IEnumeratorTools.TimerOptions()
                {
                    onFinishCall = () =>
                    {
                        lookBack = false;
                    }
                });
            DemonController.Instance.StopGeneratingObstacles();
        }
        catch 
        {
        }

        PlayerController.Instance.isPlayerMoving = false;
    }

    /// <summary>
    /// Does nothing once the run has ended. Otherwise it mirrors PlayerFall by ramping
    /// SpeedMultiplier from 0 back to 1 and restarting obstacles.
    /// </summary>
    public void PlayerStandUp()
    {
        if (!isGameRunning)
            return;

        IEnumeratorTools.Timer(1, (timer) => { SpeedMultiplier = timer; });
        DemonController.Instance.StartGeneratingObstacles();
        PlayerController.Instance.isPlayerMoving = true;
    }

    public void GameOver()
    {
        isPlayerDead = true;
        isGameRunning = false;

        DateTime savedDate = DateTime.FromFileTime(SaveDataManager.Instance.saveData.lastCheckedFileTime);
    
        // Subtracting a year-1 time of 12 hours plus the saved minutes and seconds moves the saved
        // time on by 12 hours and drops those minutes and seconds. A save at 10:37:15 gives a
        // limit of 22:00:00 the same day.
        bool isNewDay = new DateTime(savedDate.AddDays(1).Subtract(new DateTime(1, 1, 1, 12, savedDate.Minute, savedDate.Second)).Ticks) < DateTime.Now;
    
    
        print(SaveDataManager.Instance.saveData.timesWatchedVideoToContinueToday);
    
        // The counter rises on every game over, not on every watched video. Counts of 1 and 2 show
        // the offer and 3 hides it, unless the window has passed.
        bool state = ++SaveDataManager.Instance.saveData.timesWatchedVideoToContinueToday <= 2 || isNewDay;
    
        if (isNewDay)
        {
            // Resets after the increment above, so this game over starts the new window at 0 and
            // stamps the current time.
            SaveDataManager.Instance.saveData.timesWatchedVideoToContinueToday = 0;
            SaveDataManager.Instance.saveData.lastCheckedFileTime = DateTime.Now.ToFileTime();
        }
    
    
        watchAdToContinue.SetActive(state);

    }
     
    public void WatchVideoToContinue()
    {
        AdvertisementManager.PlayRewardedVideo((success) =>
        {
            if (success)
            {
                // Only a successful video revives the run. A failed one leaves the game-over state
                // as it is.
                isPlayerDead = false;
                isGameRunning = true;
            
                OnWatchedVideoToContinue();
            }
        });
    }

    public void TogglePause(bool state)
    {
        isPaused = state;
        gamePanelUI.SetActive(!state);
        pausePanelUI.SetActive(state);



        // A time scale of 0 freezes Update-driven timers, though ManageGameplay also returns early
        // while isPaused.
        Time.timeScale = state ? 0 : 1;
        // With sound on, the listener volume is 0.4 while paused and 1 otherwise. With sound off it
        // is 0.
        AudioListener.volume = SaveDataManager.Instance.saveData.Sound
            ? (state ? (0.4f) : (1f))
            : 0;

        // Clearing lookBack and hiding the powerup effects happens on both pause and unpause.
        lookBack = false;

        if (GameUIManager.Instance.slowMoEffect)
        {
            GameUIManager.Instance.slowMoEffect.SetActive(false);
        }
        if (GameUIManager.Instance.healthEffect)
        {
            GameUIManager.Instance.healthEffect.SetActive(false);
        }
        if (GameUIManager.Instance.shieldEffect)
        {
            GameUIManager.Instance.shieldEffect.SetActive(false);
        }
    }

    private void OnValidate()
    {
        // Runs when the inspector slider changes, keeping GameTimer in step with
        // normalizedGameTimer. For example, 0.5 gives 45 seconds.
        GameTimer = normalizedGameTimer * 90;
    }

    public void Restart()
    {
        SceneManager.LoadScene(1);
        AdvertisementManager.OnGoToMenu();
    }


    public float gameTimer = 90f;

    public float GameTimer
    {
        get { return gameTimer; }

        set
        {
            gameTimer = value;
            try
            {
                // Any exception from the UI update is discarded, so the value is stored even when
                // no GameUIManager is ready.
                GameUIManager.Instance.UpdateGameTimer(gameTimer);
            }
            catch
            {
            }
        }
    }

    public void ToggleAudio()
    {
        // Flips the saved sound flag and updates the label only. AudioListener.volume is next set
        // from the flag in TogglePause.
        bool toggle = SaveDataManager.Instance.saveData.Sound = !SaveDataManager.Instance.saveData.Sound;
        audioToggleText.text = $"AUDIO {(toggle ? "ON" : "OFF")}";
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
