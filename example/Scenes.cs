// The host's part: lays out the two scenes in code as the engine's scene files would hold them (objects,
// components, inspector values, button wiring, prefabs, clips). Art is a blank placeholder.
using System;
using System.Reflection;
using GarbeLor;
using GarbeLor.Purchasing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The game scene's panels, for the host's show command.</summary>
    public static GameObject[] panels = new GameObject[0];

    public static void Register()
    {
        Host.RegisterScene(0, BuildIntro);
        Host.RegisterScene(1, BuildGame);
    }

    static GameObject Make(string name, Transform parent = null, bool active = true, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static GameObject UI(string name, Transform parent, bool active = true) => Make(name, parent, active, true);

    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        var label = UI(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(string name, Transform parent, bool active = true) => UI(name, parent, active).AddComponent<Image>();

    static Button Click(string name, Transform parent, UnityAction onClick)
    {
        var button = UI(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static EventTriggerHandler Pointer(string name, Transform parent)
    {
        var go = UI(name, parent);
        go.AddComponent<CanvasGroup>();
        return go.AddComponent<EventTriggerHandler>();
    }

    static AudioClip Clip(string name, float seconds = 1) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static AnimationClip Animation(string name, float length, bool loop, params (float time, string function, float parameter)[] events) =>
        new AnimationClip
        {
            name = name, length = length, isLooping = loop,
            events = Array.ConvertAll(events, e => new AnimationEvent { time = e.time, functionName = e.function, floatParameter = e.parameter })
        };

    static Renderer Surface(string name, Color color)
    {
        var renderer = Make(name).AddComponent<Renderer>();
        renderer.sharedMaterial = new Material { name = name, color = color };
        var mover = renderer.gameObject.AddComponent<TextureOffsetMover>();
        mover.scaleTilingSpeed = new Vector2(1, 2);
        return renderer;
    }

    static AnimationCurve Curve(params float[] timeValuePairs)
    {
        var keys = new Keyframe[timeValuePairs.Length / 2];
        for (int i = 0; i < keys.Length; i++)
            keys[i] = new Keyframe(timeValuePairs[2 * i], timeValuePairs[2 * i + 1]);
        return new AnimationCurve(keys);
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    static void Serialized(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static void BuildIntro()
    {
        var canvas = UI("IntroCanvas", null);
        var intro = Make("IntroManager").AddComponent<IntroManager>();
        intro.splash = Label("Splash", canvas.transform, "SPLASH", false).gameObject;
        intro.loadingBarFill = Picture("LoadingBar", canvas.transform);
        intro.loadingBarFill.fillAmount = 0;
    }

    static void BuildGame()
    {
        var managers = Make("Managers").transform;
        Make("SaveDataManager", managers).AddComponent<SaveDataManager>();
        Make("InputManager", managers).AddComponent<InputManager>();
        var share = Make("ShareManager", managers).AddComponent<ShareManager>();
        Make("TextureOffsetManager", managers).AddComponent<TextureOffsetManager>();
        Make("ResolutionManager", managers).AddComponent<ResolutionManager>();
        var purchases = Make("PurchaseManager", managers).AddComponent<PurchaseManager>();
        Make("GooglePlayServicesManager", managers).AddComponent<GooglePlayServicesManager>().leaderboardID = "high_scores";
        var sounds = Make("EnvironmentSoundManager", managers).AddComponent<EnvironmentSoundManager>();
        sounds.environmentSounds = new[] { Clip("Wind", 20), Clip("Rumble", 20) };

        // Camera rig: the look-back pivot turns the camera round.
        var pivot = Make("CameraLookBackPivot");
        pivot.transform.position = new Vector3(0, -3, -8);
        var cameraObject = Make("Main Camera", pivot.transform);
        cameraObject.AddComponent<Camera>().farClipPlane = 250;
        var cameraController = cameraObject.AddComponent<CameraController>();
        cameraController.objectAboveCurve = Curve(0, 0, 0.5f, 1, 1, 0);
        var effect = cameraObject.AddComponent<ImageEffectApplier>();
        effect.enabled = false;

        // The runner stands on the tube's floor, six units below its axis.
        var player = Make("Player");
        player.transform.position = new Vector3(0, -6, 0);
        player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>().radius = 1;
        var runner = player.AddComponent<PlayerController>();
        var model = Make("Model", player.transform);
        var animator = model.AddComponent<Animator>();
        animator.clips = new[]
        {
            Animation("Run", 0.6f, true, (0.15f, "FootHit", 0), (0.45f, "CameraShake", 0.05f)),
            Animation("Jump", 0.8f, false, (0.05f, "PlayJumpSound", 0), (0.75f, "PlayLandSound", 0)),
            Animation("Slide", 0.75f, false),
            Animation("Run Fall", 2, false, (2, "ContinueMoving", 0)),
            Animation("Jump Fall", 2, false, (2, "ContinueMoving", 0)),
        };
        var feet = model.AddComponent<AnimationEventHandler>();
        feet.leftFoot = Make("LeftFoot", model.transform).AddComponent<ParticleSystem>();
        feet.rightFoot = Make("RightFoot", model.transform).AddComponent<ParticleSystem>();
        feet.rightFoot.transform.localPosition = new Vector3(0.3f, 0.2f, 0);
        feet.footSound = Clip("Foot", 0.2f);
        feet.jumpSound = Clip("Jump", 0.3f);
        feet.landSound = Clip("Land", 0.3f);
        runner.characters = new[] { Make("Character1", model.transform), Make("Character2", model.transform, false), Make("Character3", model.transform, false) };
        var shadow = Make("Shadow");
        shadow.transform.position = new Vector3(0, -6, 0);
        shadow.AddComponent<ShadowFollower>().target = player.transform;
        runner.shadows = new[] { shadow };

        // Enemies, shown by Play: the alien behind the runner, the demon ahead with its obstacles.
        var enemies = Make("Enemies", null, false);
        var alienObject = Make("Alien", enemies.transform);
        alienObject.transform.position = new Vector3(0, -4, -40);
        var alien = alienObject.AddComponent<AlienController>();
        alien.model = Make("AlienModel", alienObject.transform);
        alien.model.AddComponent<Animator>().clips = new[] { Animation("Crawl", 1, true) };

        var demonObject = Make("Demon", enemies.transform);
        demonObject.transform.position = new Vector3(0, 0, 100);
        var demon = demonObject.AddComponent<DemonController>();
        demon.demonObject = Make("DemonModel", demonObject.transform);
        demon.demonVoices = new[] { Clip("DemonShout", 2) };
        demon.demonConversationVoices = new[] { Clip("DemonTalk", 3) };
        demon.glitchSound = Clip("Glitch", 10);
        demon.audioFadeCurve = Curve(0, 0, 0.1f, 1, 0.9f, 1, 1, 0);

        var bomb = Host.Prefab(Make("Bomb"));
        var bombCollider = bomb.AddComponent<Collider>();
        bombCollider.radius = 1;
        bombCollider.isTrigger = true;
        var bombController = bomb.AddComponent<BombController>();
        bombController.speed = 20;
        bombController.fallCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        demon.obstaclesGeneratePatterns = new[]
        {
            new ObstacleGeneratePattern { PatternID = 1, prefab = bomb, quantity = 3, phase = 1, delayBeforeStartingPattern = 1, cooldownDelayTillNextPattern = 2, delayBetweenSpawns = 0.5f, rotations = { 0, 120, 240 } },
            new ObstacleGeneratePattern { PatternID = 2, prefab = bomb, quantity = 4, phase = 2, delayBeforeStartingPattern = 1, cooldownDelayTillNextPattern = 2, delayBetweenSpawns = 0.3f, randomizeRotation = true },
            new ObstacleGeneratePattern { PatternID = 3, prefab = bomb, quantity = 2, phase = 3, delayBeforeStartingPattern = 0.5f, cooldownDelayTillNextPattern = 1, delayBetweenSpawns = 0.2f, forceSpawnNextPatternByID = 2, rotations = { 90, 270 } },
        };
        var powerups = new PowerupController[3];
        for (int i = 0; i < powerups.Length; i++)
        {
            var powerup = Host.Prefab(Make(new[] { "SlowMotionPowerup", "ShieldPowerup", "HealthPowerup" }[i]));
            var collider = powerup.AddComponent<Collider>();
            collider.isTrigger = true;
            collider.radius = 1;
            powerups[i] = powerup.AddComponent<PowerupController>();
            powerups[i].powerupID = i;
            powerups[i].speed = 20;
        }
        Serialized(demon, "powerupPrefabs", powerups);

        // Environment.
        RenderSettings.fogColor = new Color(0.1f, 0f, 0.15f);
        RenderSettings.fogStartDistance = 70;
        RenderSettings.fogEndDistance = 100;
        var light = Make("Directional Light").AddComponent<Light>();
        light.transform.position = new Vector3(0, 10, 0);
        var inside = Surface("TubeInside", new Color(0.8f, 0.8f, 0.9f));
        var outside = Surface("TubeOutside", new Color(0.5f, 0.4f, 0.6f));
        var bend = Make("BendManager").AddComponent<BendManager>();
        bend.m_Light = light.transform;
        bend.m_BendController = Make("BendController").AddComponent<BendControllerRadial>();
        var changer = Make("TextureChanger").AddComponent<TextureChanger>();
        // One texture per phase, and a fourth for the win, which is raised as phase 4.
        for (int phase = 1; phase <= 4; phase++)
        {
            changer.inside.Add(new Texture2D(4, 4) { name = "Inside" + phase });
            changer.outside.Add(new Texture2D(4, 4) { name = "Outside" + phase });
        }
        changer.insideRenderers.Add(inside);
        changer.outsideRenderers.Add(outside);
        var follower = Make("TubeRotation").AddComponent<RotationFollower>();
        follower.target = player.transform;
        follower.multiplier = 0.5f;
        Make("Dust").AddComponent<ParticleSystem>().gameObject.AddComponent<ParticleSystemSpeedController>();
        GameObject Music(string name, bool active)
        {
            var music = Make(name, null, active);
            var source = music.AddComponent<AudioSource>();
            source.clip = Clip(name, 60);
            source.loop = true;
            music.AddComponent<PlaySound>();
            return music;
        }

        // UI.
        var canvas = UI("Canvas", null).transform;
        var menu = UI("Menu", canvas);
        var menuPanel = UI("MenuPanel", menu.transform);
        var shopPanel = UI("ShopPanel", menu.transform, false);
        var gameplay = UI("Gameplay", canvas, false);
        var gamePanel = UI("GamePanel", gameplay.transform);
        var pausePanel = UI("PausePanel", gameplay.transform, false);
        var gameOver = UI("GameOver", canvas, false);
        var win = UI("Win", canvas, false);
        panels = new[] { menu, menuPanel, shopPanel, gameplay, gamePanel, pausePanel, gameOver, win };

        var manager = Make("GameManager").AddComponent<GameManager>();
        manager.enemies = enemies;
        manager.player = player;
        manager.pausePanelUI = pausePanel;
        manager.gamePanelUI = gamePanel;
        manager.environmentLights = new[] { light };
        manager.renderers = new[] { inside, outside };
        manager.environmentColors = new[] { new Color(1, 0.3f, 0.3f), new Color(0.6f, 0.3f, 1), new Color(0.3f, 0.8f, 1), Color.white };
        manager.gameMusic = Music("GameMusic", false);
        manager.menuMusic = Music("MenuMusic", true);
        manager.speed = new Vector2(0.1f, 0.5f);
        manager.normalizedGameTimer = 1;
        manager.cameraLookBackPivot = pivot.transform;
        manager.aliensWhisperingSound = Clip("AliensWhispering", 30);
        manager.rotatingCurve = Curve(0, 0.2f, 1, 1);

        var ui = Make("GameUIManager").AddComponent<GameUIManager>();
        ui.eventSystem = Make("EventSystem").AddComponent<EventSystem>();
        ui.menuUI = menu;
        ui.gameplayUI = gameplay;
        ui.gameoverUI = gameOver;
        ui.winUI = win;
        ui.fadeCurve = Curve(0, 0, 0.5f, 1, 1, 0);
        ui.panelSwitchCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        ui.glitchDistortion = new Material { name = "GlitchDistortion" };
        ui.menuDistortion = new Material { name = "MenuDistortion" };
        ui.shieldDistortion = new Material { name = "ShieldDistortion" };
        effect.material = ui.glitchDistortion;

        Click("Play", menuPanel.transform, manager.Play);
        manager.audioToggleText = Label("AudioText", Click("Audio", menuPanel.transform, manager.ToggleAudio).transform);
        Click("Shop", menuPanel.transform, () => ui.GoToPanel(shopPanel.GetComponent<RectTransform>()));
        ui.leaderboardButton = Click("Leaderboard", menuPanel.transform, () => { });
        Click("Twitter", menuPanel.transform, share.ShareOnTwitter);
        Click("Facebook", menuPanel.transform, share.ShareOnFacebook);
        Click("Quit", menuPanel.transform, manager.QuitGame);
        ui.highestScoreText = Label("HighScore", menuPanel.transform);
        ui.slowMoPriceText = Label("SlowMotionPrice", Click("BuySlowMotion", shopPanel.transform, () => purchases.BuyPowerup(0)).transform);
        ui.shieldPriceText = Label("ShieldPrice", Click("BuyShield", shopPanel.transform, () => purchases.BuyPowerup(1)).transform);
        ui.healthPriceText = Label("HealthPrice", Click("BuyHealth", shopPanel.transform, () => purchases.BuyPowerup(2)).transform);
        Click("Back", shopPanel.transform, () => ui.GoToPanel(menuPanel.GetComponent<RectTransform>()));

        ui.timerText = Label("Timer", gamePanel.transform);
        ui.scoreText = Label("Score", gamePanel.transform);
        ui.multiplierText = Label("Multiplier", gamePanel.transform);
        ui.phaseText = Label("Phase", gamePanel.transform, "", false);
        ui.healthImage = Picture("HealthGlow", gamePanel.transform);
        ui.alienAlarm = Picture("AlienAlarm", gamePanel.transform);
        ui.lookBackButton = Pointer("LookBack", gamePanel.transform);
        ui.leftButton = Pointer("Left", gamePanel.transform);
        ui.rightButton = Pointer("Right", gamePanel.transform);
        Click("Pause", gamePanel.transform, () => manager.TogglePause(true));
        ui.slowMoUI = Label("SlowMotionUI", gamePanel.transform, "SLOW MOTION", false).gameObject;
        ui.shieldUI = Label("ShieldUI", gamePanel.transform, "SHIELD", false).gameObject;
        manager.goLeft = Label("GoLeft", gamePanel.transform, "STEER LEFT", false).gameObject;
        manager.goRight = Label("GoRight", gamePanel.transform, "STEER RIGHT", false).gameObject;
        manager.swipeUp = Label("SwipeUp", gamePanel.transform, "JUMP", false).gameObject;
        manager.swipeDown = Label("SwipeDown", gamePanel.transform, "SLIDE", false).gameObject;
        Click("Resume", pausePanel.transform, () => manager.TogglePause(false));
        Click("Restart", pausePanel.transform, manager.Restart);
        manager.watchAdToContinue = Click("WatchAd", gameOver.transform, manager.WatchVideoToContinue).gameObject;
        Click("Restart", gameOver.transform, manager.Restart);
        Click("Restart", win.transform, manager.Restart);

        ui.introFade = Picture("IntroFade", canvas, false);
        ui.hexagonLight = Picture("HexagonLight", canvas);
        ui.slowMoEffect = UI("SlowMotionEffect", canvas, false);
        ui.shieldEffect = UI("ShieldEffect", canvas, false);
        ui.shieldEffect.AddComponent<CanvasGroup>();
        ui.healthEffect = UI("HealthEffect", canvas, false);

        var resources = Make("ResourcesTools").AddComponent<ResourcesTools>();
        resources.resources.AddRange(new[] { manager.aliensWhisperingSound, demon.glitchSound, feet.footSound });
    }
}
