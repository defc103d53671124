/*
 * Drives the on-screen side of the run for GameManager, which it subscribes to in Start for phase
 * changes and rewarded continues, and which calls back into it for the timer, win and game-over
 * screens. Play, GameOver, OnWatchedVideoToContinue and PlayerHurt each run IEnumeratorTools
 * timers that ease fog distances, camera clipping and overlay alpha over time. Update drives
 * per-frame feedback from PlayerController and AlienController values: a health pulse, the
 * steering button alphas and an alien alarm. GoToPanel slides menu panels in and out behind a
 * sweeping hexagon light, and the powerup methods swap the camera's ImageEffectApplier material
 * and time scale.
 */
using System.Linq;
using GarbeLor.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GarbeLor;
using Random = UnityEngine.Random;

public class GameUIManager : MonoBehaviour
{
    public static GameUIManager Instance;
    public Image introFade, hexagonLight, healthImage;
    public EventTriggerHandler lookBackButton, leftButton, rightButton;

    public AnimationCurve fadeCurve;
    public AnimationCurve panelSwitchCurve;
    public Text timerText, scoreText, multiplierText, phaseText, highestScoreText;

    public GameObject gameoverUI,
        gameplayUI,
        menuUI;

    private CanvasGroup leftButtonCanvasGroup, rightButtonCanvasGroup;

    public Material glitchDistortion, menuDistortion, shieldDistortion;

    public GameObject slowMoUI,
        shieldUI,
        winUI;

    [Header("Powerup Effects")] public GameObject slowMoEffect;
    public GameObject shieldEffect, healthEffect;
    public Button leaderboardButton;
    public EventSystem eventSystem;

    float panelSwitchDuration = 2f;
    private float healthNormalized;

    private float healthPulseValue;
    public Image alienAlarm;
    public Text shieldPriceText, slowMoPriceText, healthPriceText;


    private void Awake()
    {
        Instance = this;
    }

    private ImageEffectApplier cameraImageEffectApplier;

    /// <summary>
    /// Runs after every Awake, so GameManager.Instance and CameraController.Instance can be used
    /// here to subscribe and cache components.
    /// </summary>
    private void Start()
    {
        UpdateHighScoreText(SaveDataManager.Instance.saveData.HighScore);

        // Pointer enter and exit map holding the look-back button to looking back and releasing it
        // to looking forward.
        lookBackButton.onPointerEnter.AddListener(() => GameManager.Instance.ToggleLookBack(true));
        lookBackButton.onPointerExit.AddListener(() => GameManager.Instance.ToggleLookBack(false));

        leftButtonCanvasGroup = leftButton.GetComponent<CanvasGroup>();
        rightButtonCanvasGroup = rightButton.GetComponent<CanvasGroup>();

        leaderboardButton.onClick.AddListener(() => GooglePlayServicesManager.Instance.ShowLeaderboard());

        cameraImageEffectApplier = CameraController.Instance.GetComponent<ImageEffectApplier>();

        // Begins the self-repeating hexagon sweep after a random 1–2 seconds.
        Invoke("AnimateHexagonLight", UnityEngine.Random.Range(1f, 2f));

        GameManager.Instance.OnPhaseChange += Instance_OnPhaseChange;

        GameManager.Instance.OnWatchedVideoToContinue += OnWatchedVideoToContinue;
    }

    private void Instance_OnPhaseChange(int phase)
    {
        phaseText.text = $"PHASE {phase}";
        // Turning the object off and on again makes its enable-time behaviour run again even when
        // the text is already showing.
        phaseText.gameObject.SetActive(false);
        phaseText.gameObject.SetActive(true);
    }

    public void UpdateScoreText(float score)
    {
        int multiplier = GameManager.Instance.phase;

        // Below 1000 it shows a whole number, and from 1000 up it shows thousands with two
        // decimals. For example, 2500 shows as "2.50k".
        scoreText.text = (score < 1000 ? score : (score / 1000)).ToString(score < 1000 ? "0" : "0.00k");
        multiplierText.text = $"x{multiplier}";
    }

    public void UpdateHighScoreText(float score)
    {
        int multiplier = GameManager.Instance.phase;

        highestScoreText.text = (score < 1000 ? score : score / 1000).ToString(score < 1000 ? "0" : "0.00k");
        multiplierText.text = $"x{multiplier}";
    }

    // Update is called once per frame
    void Update()
    {
        // With healthNormalized at 1 the pulse stops and the alpha is 0. At 0.5 the sine phase
        // moves 0.5 rad per frame and the alpha peaks at 0.5.
        healthNormalized = PlayerController.Instance.Health / 100;
        healthImage.color = new Color(1, 0, 0,
            (Mathf.Sin(healthPulseValue += (1 - healthNormalized)) + 1) / 2 * (1 - healthNormalized));

        // The two alphas mirror each other around 0.1. An input of 0 gives both 0.1, and an input
        // of −1 gives the left button 1.
        leftButtonCanvasGroup.alpha = -PlayerController.interpulatedHorizontalInput * 0.9f + 0.1f;
        rightButtonCanvasGroup.alpha = PlayerController.interpulatedHorizontalInput * 0.9f + 0.1f;

        // The alarm fades toward full while the alien is within 25 units and toward hidden beyond
        // that.
        alienAlarm.color = new Color(1, 1, 1, Mathf.Lerp(alienAlarm.color.a,
            AlienController.distanceToPlayer < 25 ? 1 : 0, Time.deltaTime * 3));
    }

    /// <summary>
    /// Cancelling first keeps one pending repeat when GoToPanel calls this directly. The sweep
    /// moves the light from y 1000 to −1000 over panelSwitchDuration, then it reschedules itself
    /// 2–9 seconds later.
    /// </summary>
    void AnimateHexagonLight()
    {
        CancelInvoke("AnimateHexagonLight");
        IEnumeratorTools.Timer(panelSwitchDuration, (timer) =>
            hexagonLight.rectTransform.anchoredPosition = new Vector2(0, Mathf.Lerp(1000, -1000, timer)));
        Invoke("AnimateHexagonLight", UnityEngine.Random.Range(2f, 9f));
    }

    public void GoToPanel(RectTransform panel)
    {
        // Input stays off until the slide finishes, so no button can start a second transition
        // midway.
        eventSystem.enabled = false;
        // The search runs before the target is activated, so it picks the first active object
        // under the parent other than the parent itself, in hierarchy order.
        RectTransform currentPanel = panel.parent.GetComponentsInChildren<RectTransform>().ToList().Find(p =>
            p.gameObject.activeSelf && p.gameObject != panel.parent.gameObject);
        panel.gameObject.SetActive(true);
        panel.anchoredPosition = new Vector2(0f, 2000f);
        // Shortens the sweep to 0.5 seconds for the transition. The finish callback restores it to
        // 2.
        panelSwitchDuration = .5f;
        AnimateHexagonLight();
        // Powerup ids used here are 1 for shield, 0 for slow motion and 2 for health. A purchased
        // powerup shows as purchased and its button is disabled.
        var shieldPW = SaveDataManager.Instance.saveData.powerupsPurchased.Contains(1);
        var slowMoPW = SaveDataManager.Instance.saveData.powerupsPurchased.Contains(0);
        var healthPW = SaveDataManager.Instance.saveData.powerupsPurchased.Contains(2);
        shieldPriceText.text = shieldPW ? "Purchased" : "$0.99";
        slowMoPriceText.text = slowMoPW ? "Purchased" : "$0.99";
        healthPriceText.text = healthPW ? "Purchased" : "$0.99";
        shieldPriceText.GetComponentInParent<Button>().interactable = !shieldPW;
        slowMoPriceText.GetComponentInParent<Button>().interactable = !slowMoPW;
        healthPriceText.GetComponentInParent<Button>().interactable = !healthPW;
        // After a 0.1-second delay, both panels move along panelSwitchCurve over 0.4 seconds. The
        // old panel drops to −2000 while the new one comes down from 2000 to 0.
        IEnumeratorTools.DelayedCall(() =>
            {
                IEnumeratorTools.Timer(0.4f, (timer) =>
                {
                    currentPanel.anchoredPosition =
                        new Vector2(0f, Mathf.Lerp(0f, -2000f, panelSwitchCurve.Evaluate(timer)));
                    panel.anchoredPosition = new Vector2(0f, Mathf.Lerp(2000, 0f, panelSwitchCurve.Evaluate(timer)));
                }, new IEnumeratorTools.TimerOptions()
                {
                    onFinishCall = () =>
                    {
                        currentPanel.gameObject.SetActive(false);
                        eventSystem.enabled = true;
                        panelSwitchDuration = 2f;
                    }
                });
            },
            new WaitForSeconds(0.1f));
    }

    public void GameOver()
    {
        cameraImageEffectApplier.enabled = true;
        cameraImageEffectApplier.material = menuDistortion;
        gameplayUI.SetActive(false);
        gameoverUI.SetActive(true);

        // GameManager's game-over logic runs through here, after the game-over screen is shown.
        GameManager.Instance.GameOver();
        IEnumeratorTools.Timer(1f, (timer) =>
        {
            // Lerping from the current value with a rising timer reaches the target exactly at the
            // end. Here the fog closes in to 0–40.
            RenderSettings.fogStartDistance = Mathf.Lerp(RenderSettings.fogStartDistance, 0, timer);
            RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, 40, timer);
        });
    }

    /// <summary>
    /// Undoes GameOver when a rewarded video succeeds, restoring the gameplay UI and the 70–100 fog
    /// that Play sets.
    /// </summary>
    void OnWatchedVideoToContinue()
    {
        cameraImageEffectApplier.enabled = false;
        cameraImageEffectApplier.material = glitchDistortion;
        gameplayUI.SetActive(true);
        gameoverUI.SetActive(false);
        
        IEnumeratorTools.Timer(1f, (timer) =>
        {
            RenderSettings.fogStartDistance = Mathf.Lerp(RenderSettings.fogStartDistance, 70, timer);
            RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, 100, timer);
        });
    }

    public void Play()
    {
        gameplayUI.SetActive(true);
        menuUI.SetActive(false);
        PlayerController.Instance.isPlayerMoving = true;

        cameraImageEffectApplier.enabled = false;
        cameraImageEffectApplier.material = glitchDistortion;

        // The fade starts at 4.75 seconds and takes 1.5 seconds, so it spans the moment
        // GameManager marks the run as running at 6 seconds.
        IEnumeratorTools.DelayedCall(() =>
        {
            introFade.gameObject.SetActive(true);
            IEnumeratorTools.Timer(1.5f,
                (timer) =>
                {
                    introFade.color = new Color(introFade.color.r, introFade.color.g, introFade.color.b,
                        fadeCurve.Evaluate(timer));
                });
        }, new WaitForSeconds(4.75f));

        IEnumeratorTools.Timer(1f, (timer) =>
        {
            RenderSettings.fogStartDistance = Mathf.Lerp(RenderSettings.fogStartDistance, 70, timer);
            RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, 100, timer);
        });
    }

    public void UpdateGameTimer(float gameTimer)
    {
        // The cast truncates, so 89.7 shows "89s".
        timerText.text = (int) gameTimer + "s";
    }

    public void PlayerHurt()
    {
        GlowRed();

        IEnumeratorTools.DelayedCall(() =>
            {
                IEnumeratorTools.Timer(1f, (timer) =>
                {
                    // Over the first second the far clip plane shrinks from 250 to 3 and the fog
                    // closes to 0–2. The follow-up then reopens the far clip plane from 10 to 250
                    // and the fog to 70–100.
                    CameraController.Instance.GetComponent<Camera>().farClipPlane =
                        Mathf.Lerp(3, 250, 1 - timer);
                    RenderSettings.fogStartDistance = Mathf.Lerp(RenderSettings.fogStartDistance, 0, timer);
                    RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, 2, timer);
                },
                    new IEnumeratorTools.TimerOptions()
                    {
                        onFinishCall = () =>
                        {
                            IEnumeratorTools.Timer(1, (timer) =>
                            {
                                CameraController.Instance.GetComponent<Camera>().farClipPlane =
                                    Mathf.Lerp(10, 250, timer);
                                RenderSettings.fogStartDistance =
                                    Mathf.Lerp(RenderSettings.fogStartDistance, 70, timer);
                                RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, 100, timer);
                            });
                        }
                    });
            },
            new WaitForSeconds(1.25f));
    }

    public void GlowRed()
    {
        // Shares introFade with the intro fade in Play, flashing it fully red and fading it out
        // over half a second.
        introFade.color = Color.red;
        IEnumeratorTools.Timer(.5f, (timer) => introFade.color = new Color(introFade.color.r, introFade.color.g,
            introFade.color.b, (1 - timer)));
    }

    public void ToggleSlowMotion(bool state)
    {
        slowMoUI.SetActive(state);

        if (state)
        {
            // Only turning slow motion on starts the pickup. PickupSlowMotion calls back here with
            // false to hide the UI, which does not loop.
            PickupSlowMotion();
        }
    }

    public void ToggleShield(bool state)
    {
        shieldUI.SetActive(state);

        ManageShieldPickup(state);
    }

    public void PickupSlowMotion()
    {
        slowMoEffect.SetActive(true);
        Time.timeScale = 0.5f;
        // 2.5 slowed seconds last 5 real ones.
        IEnumeratorTools.DelayedCall(() =>
        {
            Time.timeScale = 1;
            slowMoEffect.SetActive(false);
            // Time.timeScale is set back to 1 here rather than to any earlier value.
            ToggleSlowMotion(false);
        }, new WaitForSeconds(2.5f));
    }

    public void ManageShieldPickup(bool state)
    {
        if (state)
        {
            cameraImageEffectApplier.enabled = true;
            // The shield material has to be assigned before it is read below. When turning the
            // shield off, whichever material is current gets faded out.
            cameraImageEffectApplier.material = shieldDistortion;
            shieldEffect.gameObject.SetActive(true);
        }

        Material shieldMaterialInstance = cameraImageEffectApplier.material;
        CanvasGroup shieldCanvasGroup = shieldEffect.GetComponent<CanvasGroup>();
        IEnumeratorTools.Timer(.5f,
            timer =>
            {
                // Fades the material's _Weight and the overlay alpha in over 0.5 seconds when
                // turning on, or out when turning off.
                shieldMaterialInstance.SetFloat("_Weight", state ? timer : (1 - timer));
                shieldCanvasGroup.alpha = state ? timer : (1 - timer);
            }, new IEnumeratorTools.TimerOptions()
            {
                onFinishCall = () =>
                {
                    // Only the off path restores the glitch material and hides the effect once the
                    // fade completes.
                    if (!state)
                    {
                        cameraImageEffectApplier.enabled = false;
                        cameraImageEffectApplier.material = glitchDistortion;
                        shieldEffect.gameObject.SetActive(false);
                    }
                }
            });
    }

    public void PickupHealth()
    {
        // Turning the object off and on again restarts its enable-time behaviour on every pickup.
        healthEffect.gameObject.SetActive(false);
        healthEffect.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called by GameManager two seconds after the final phase ends. It stops player control and
    /// plays the ending movie in full screen.
    /// </summary>
    public void Win()
    {
        winUI.SetActive(true);
        PlayerController.Instance.enabled = false;
        Handheld.PlayFullScreenMovie("Ending Video.mp4", Color.black, FullScreenMovieControlMode.Hidden,
            FullScreenMovieScalingMode.AspectFill);
    }
}
