/*
 * Plays the intro, menu and runs, and checks what the player sees and what the save holds. This
 * covers loading, menu texts and the shop, audio, the tutorial and start delay, phases, steering,
 * bombs, falls, game over with its continue offer, look-back, swipes and scoring. Hit is the
 * shared way to land one bomb on the runner. The Game, Runner, Save and Alien properties look the
 * objects up on every read, so they stay valid after a reload.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RunTests : GameTest
{
    static GameManager Game => GameManager.Instance;
    static PlayerController Runner => PlayerController.Instance;
    static SaveData Save => SaveDataManager.Instance.saveData;
    static Transform Alien => Object.FindObjectOfType<AlienController>().transform;
    /// <summary>
    /// True while a text object of that name is among the host's texts.
    /// </summary>
    static bool Shown(string name) => Host.Texts().Exists(t => t.name == name);

    // Drops one of the demon's bombs and puts it in the runner's way once it has landed.
    static void Hit()
    {
        var bomb = Object.Instantiate(DemonController.Instance.obstaclesGeneratePatterns[0].prefab, new Vector3(0, 0, 100), Quaternion.identity);
        // The same 0.6 s wait that DemonBombHitDamagesFallsAndStandsUp uses before moving its bomb
        // onto the runner.
        Host.RunSeconds(0.6f);
        bomb.transform.position = Runner.transform.position;
        Host.RunSeconds(0.05f);
    }

    [Fact]
    public void IntroShowsSplashLoadsGameAndUnloadsItself()
    {
        // The intro movie is logged at once, and the splash text shows.
        Load(0);
        Assert.Contains("[Movie] Intro.mp4", log.ToString());
        Assert.Equal("SPLASH", Text("Splash"));
        var bar = Object.FindObjectOfType<IntroManager>().loadingBarFill;
        Host.RunSeconds(0.2f);
        // Within 0.2 s the loading bar must have filled past 2%. By 0.4 s the intro must have
        // removed itself and the menu must show the audio text.
        Assert.True(bar.fillAmount > 0.02f);
        Host.RunSeconds(0.2f);
        Assert.Null(Object.FindObjectOfType<IntroManager>());
        Assert.False(Shown("Splash"));
        Assert.Equal("AUDIO ON", Text("AudioText"));
    }

    [Fact]
    public void MenuShowsSavedHighScoreAndShopSlidesIn()
    {
        // Written before Load, so the menu starts from a high score of 1234 and with powerup 1
        // bought.
        System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "save.json"), "{\"highScore\":1234,\"powerupsPurchased\":[1]}");
        Load();
        // Scores of 1000 and up are shown in thousands with two decimals, so 1234 becomes "1.23k".
        Assert.Equal("1.23k", Text("HighScore"));
        Assert.Null(Host.Click("Shop"));
        // While the shop slides in, clicks are refused. After 0.6 s, Back works again.
        Assert.Equal("input is blocked", Host.Click("Back"));
        Host.RunSeconds(0.6f);
        Assert.False(Shown("HighScore"));
        Assert.Equal("Purchased", Text("ShieldPrice"));
        Assert.Equal("$0.99", Text("HealthPrice"));
        Assert.Equal("BuyShield is not interactable", Host.Click("BuyShield"));
        Assert.Null(Host.Click("Back"));
    }

    [Fact]
    public void AudioToggleSwitchesListenerAndIsSaved()
    {
        Load();
        Assert.Null(Host.Click("Audio"));
        Assert.Equal("AUDIO OFF", Text("AudioText"));
        Assert.Equal(0, AudioListener.volume);
        Load();
        Assert.Equal("AUDIO OFF", Text("AudioText"));
        Assert.Equal(0, AudioListener.volume);
        Host.Click("Audio");
        Assert.Equal("AUDIO ON", Text("AudioText"));
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void PlayShowsTutorialAndStartsRunAfterSixSeconds()
    {
        Load();
        Save.timesPressedPlay = 2;
        Assert.Null(Host.Click("Play"));
        // The count rises from 2 to 3, and this third press is expected to show a video ad.
        Assert.Equal(3, Save.timesPressedPlay);
        Assert.Contains("[Ad] video", log.ToString());
        Assert.Equal("STEER LEFT", Text("GoLeft"));
        Assert.Equal("90s", Text("Timer"));
        Assert.False(Game.menuMusic.activeSelf);
        Assert.True(Game.gameMusic.activeSelf);
        // The run must start between 5.9 and 6.1 s after Play.
        Host.RunSeconds(5.9f);
        Assert.False(Game.isGameRunning);
        Host.RunSeconds(0.2f);
        Assert.True(Game.isGameRunning);
        Assert.True(Game.enemies.activeSelf && DemonController.Instance.demonObject.activeSelf);
        Assert.True(Alien.GetComponent<AlienController>().model.activeSelf);
    }

    [Fact]
    public void PhaseChangesAfterClockWithTextureSpeedAndScoreTexts()
    {
        StartRun();
        // With 0.05 s left, the phase changes within the next 0.1 s step.
        Game.GameTimer = 0.05f;
        Host.RunSeconds(0.1f);
        Assert.Equal(2, Game.phase);
        Assert.Equal("PHASE 2", Text("Phase"));
        Assert.Equal("Inside2", Game.renderers[0].material.mainTexture.name);
        // Phase 2 is expected to put the overall speed multiplier between 2.585 and 2.6.
        Assert.InRange(Game.overallSpeedMultiplier, 2.585f, 2.6f);
        Assert.Equal(new[] { false, true, false }, Runner.characters.Select(c => c.activeSelf));
        Game.GameTimer = 0.05f;
        Host.RunSeconds(0.1f);
        Assert.Equal(new[] { false, false, true }, Runner.characters.Select(c => c.activeSelf));
        Game.GameTimer = 0.05f;
        Host.RunSeconds(0.1f);
        // A third change reaches phase 4, and the third character stays shown.
        Assert.Equal(4, Game.phase);
        Assert.Equal(new[] { false, false, true }, Runner.characters.Select(c => c.activeSelf));
        Save.Score = 999;
        Assert.Equal("999", Text("Score"));
        Save.Score = 1234;
        Assert.Equal("1.23k", Text("Score"));
        Load();
        // The score set during the run must survive as the high score after Load.
        Assert.Equal(1234, Save.HighScore);
        Assert.Equal("1.23k", Text("HighScore"));
    }

    [Fact]
    public void SteeringJumpSlideAndTutorialHintsInOrder()
    {
        StartRun(true);
        var ui = GameUIManager.Instance;
        Host.SetKey(KeyCode.A, true);
        Host.RunSeconds(0.5f);
        Assert.True(Runner.transform.position.x < -1);
        // Only the held side's button is expected to light up: left above 0.9, right below 0.
        Assert.True(ui.leftButton.GetComponent<CanvasGroup>().alpha > 0.9f && ui.rightButton.GetComponent<CanvasGroup>().alpha < 0);
        Assert.False(Shown("GoLeft"));
        Host.SetKey(KeyCode.A, false);
        Host.RunSeconds(1.1f);
        // Each hint appears about 1.1 s after the previous action: left, then right, then jump,
        // then slide. After the slide, the tutorial is recorded as done.
        Assert.Equal("STEER RIGHT", Text("GoRight"));
        float x = Runner.transform.position.x;
        Host.Press("Right", true);
        Host.RunSeconds(0.5f);
        Assert.True(Runner.transform.position.x > x + 1);
        Assert.True(ui.rightButton.GetComponent<CanvasGroup>().alpha > 0.9f);
        Host.Press("Right", false);
        Host.RunSeconds(1.1f);
        Assert.False(Shown("GoRight"));
        Key(KeyCode.W, 0.1f);
        Assert.Equal("Jump", Runner.GetCurrentAnimationName);
        Assert.False(Shown("SwipeUp"));
        Host.RunSeconds(1.1f);
        Assert.Equal("SLIDE", Text("SwipeDown"));
        Key(KeyCode.S, 0.1f);
        Assert.Equal("Slide", Runner.GetCurrentAnimationName);
        Assert.True(CameraController.Instance.isAnimatingWallAbove);
        Host.RunSeconds(1.1f);
        Assert.False(Save.showTutorial);
    }

    [Fact]
    public void DemonBombHitDamagesFallsAndStandsUp()
    {
        StartRun();
        BombController bomb;
        while (!(bomb = Object.FindObjectOfType<BombController>()))
            Host.RunSeconds(0.1f);
        Assert.True(bomb.transform.position.z > 50);
        Host.RunSeconds(0.6f);
        // The hit is expected to reset the clock from 50 back to just under 90.
        Game.GameTimer = 50;
        bomb.transform.position = Runner.transform.position;
        Host.RunSeconds(0.05f);
        // In phase 1 a hit costs 15, so 100 becomes 85. The runner falls and stops, then stands up
        // and runs again within 2.1 s.
        Assert.Equal(85, Runner.Health);
        Assert.Equal("Run Fall", Runner.GetCurrentAnimationName);
        Assert.False(Runner.isPlayerMoving);
        Assert.InRange(Game.GameTimer, 89.9f, 90);
        Host.RunSeconds(2.1f);
        Assert.True(Runner.isPlayerMoving);
        Assert.Equal("Run", Runner.GetCurrentAnimationName);
    }

    [Fact]
    public void AlienClosesInDuringFallAndZeroHealthEndsRun()
    {
        StartRun();
        // Two hits of 15 take 30 to 0. Between them, the alien must gain more than 5 units in a
        // second while the runner is down.
        Runner.Health = 30;
        Hit();
        float z = Alien.position.z;
        Host.RunSeconds(1);
        Assert.True(Alien.position.z > z + 5);
        Host.RunSeconds(1.2f);
        // Stamping the check time now keeps the same-day count. The count then goes from 2 to 3,
        // so the offer is over the limit and WatchAd is refused with a message.
        Save.lastCheckedFileTime = DateTime.Now.ToFileTime();
        Save.timesWatchedVideoToContinueToday = 2;
        Hit();
        Assert.True(GameUIManager.Instance.gameoverUI.activeSelf);
        Assert.False(GameUIManager.Instance.gameplayUI.activeSelf);
        Assert.False(Game.isGameRunning);
        Assert.Equal(3, Save.timesWatchedVideoToContinueToday);
        Assert.NotNull(Host.Click("WatchAd"));
    }

    [Fact]
    public void WatchAdContinuesRunAndResetsAlien()
    {
        StartRun();
        // A large fall speed lets the alien catch the runner during the fall. The run then ends
        // from a single hit with health left.
        Alien.GetComponent<AlienController>().fallExtraSpeed = 80;
        Hit();
        Host.RunSeconds(1.5f);
        Assert.True(GameUIManager.Instance.gameoverUI.activeSelf);
        Assert.Null(Host.Click("WatchAd"));
        Assert.Contains("[Ad] rewardedVideo", log.ToString());
        Assert.Equal(100, Runner.Health);
        Assert.True(Game.isGameRunning && Runner.isPlayerMoving);
        Assert.True(GameUIManager.Instance.gameplayUI.activeSelf);
        Assert.False(GameUIManager.Instance.gameoverUI.activeSelf);
        // Continuing puts the alien back at z = -40. The speed returns to the overall multiplier
        // within 1.1 s, and bombs are spawning again within 6 s.
        Assert.Equal(-40, Alien.position.z);
        Host.RunSeconds(1.1f);
        Assert.Equal(Game.overallSpeedMultiplier, Game.SpeedMultiplier);
        Host.RunSeconds(6);
        Assert.NotNull(Object.FindObjectOfType<BombController>());
    }

    [Fact]
    public void LookBackTurnsPivotExceptInFirstTwoSeconds()
    {
        StartRun();
        var pivot = Game.cameraLookBackPivot;
        Host.Press("LookBack", false);
        Host.RunSeconds(2);
        // Forward z below -0.99 means the pivot faces within about 8 degrees of straight back
        // along -z. Above 0.99 means it faces forward.
        Assert.True(pivot.forward.z < -0.99f);
        Host.Press("LookBack", false);
        Host.RunSeconds(1);
        Assert.True(pivot.forward.z > 0.99f);
        Host.Press("LookBack", true);
        Host.RunSeconds(1.5f);
        Assert.True(pivot.forward.z < -0.99f);
    }

    [Fact]
    public void ContinueOfferAtMostTwicePerDay()
    {
        Load();
        void Over(bool shown, int count)
        {
            // Calls GameOver directly, so no run is needed, and then checks the offer and the
            // day's count.
            Game.GameOver();
            Assert.Equal(shown, Game.watchAdToContinue.activeSelf);
            Assert.Equal(count, Save.timesWatchedVideoToContinueToday);
        }
        Over(true, 0);
        // GameOver is expected to stamp the check time with the current moment.
        Assert.InRange(DateTime.Now - DateTime.FromFileTime(Save.lastCheckedFileTime), TimeSpan.Zero, TimeSpan.FromMinutes(1));
        Over(true, 1);
        Over(true, 2);
        // The third game over hides the offer, but the count keeps climbing past 2.
        Over(false, 3);
        // A stamp 11 hours old still counts as the same period. A 13-hour-old one resets the count
        // to 0 and shows the offer again.
        Save.lastCheckedFileTime = DateTime.Now.AddHours(-11).ToFileTime();
        Over(false, 4);
        Save.lastCheckedFileTime = DateTime.Now.AddHours(-13).ToFileTime();
        Over(true, 0);
    }

    [Fact]
    public void BombDamageGrowsWithPhase()
    {
        StartRun();
        // Damage grows by 10 per phase, from 15: phase 3 gives 15 + 2 × 10 = 35. Health is
        // refilled to 100 before each hit.
        foreach (var (phase, damage) in new[] { (1, 15), (2, 25), (3, 35) })
        {
            Game.phase = phase;
            Runner.Health = 100;
            Hit();
            Assert.Equal(100 - damage, Runner.Health);
        }
    }

    [Fact]
    public void SwipeNeedsTenthOfScreenWidth()
    {
        // Every swipe starts at (10,10). The minimum length is a tenth of the screen width: 108 at
        // 1080, so exactly 108 gives Null and 108.5 counts.
        SwipeDirection Swipe(float x, float y) => InputManager.GetSwipeDirection(new Vector2(10, 10), new Vector2(10 + x, 10 + y));
        Screen.SetResolution(1080, 1920, true, 60);
        Assert.Equal(SwipeDirection.Null, Swipe(108, 0));
        Assert.Equal(SwipeDirection.Right, Swipe(108.5f, 0));
        Assert.Equal(SwipeDirection.Left, Swipe(-109, 0));
        Assert.Equal(SwipeDirection.Up, Swipe(0, 109));
        Assert.Equal(SwipeDirection.Down, Swipe(0, -109));
        // The larger axis decides the direction, and an equal diagonal such as (100,100) goes to
        // the horizontal one.
        Assert.Equal(SwipeDirection.Right, Swipe(100, 100));
        Assert.Equal(SwipeDirection.Up, Swipe(-50, 200));
        // At width 2160 the minimum becomes 216, so 200 is too short.
        Screen.SetResolution(2160, 1920, true, 60);
        Assert.Equal(SwipeDirection.Null, Swipe(200, 0));
        // Screen is static and shared by every test, so the width is put back to 1080.
        Screen.SetResolution(1080, 1920, true, 60);
    }

    [Fact]
    public void ScoreGainDoublesPerPhase()
    {
        StartRun();
        foreach (var (phase, factor) in new[] { (1, 1), (2, 2), (3, 4) })
        {
            Game.phase = phase;
            float before = Save.Score;
            Host.RunSeconds(0);
            // The expected gain is (demon distance + 1) × alien distance / 95, times 2 to the
            // power of phase minus one, which gives 1, 2 and 4. It must match within 1%.
            float gain = (DemonController.distanceToPlayer + 1) * AlienController.distanceToPlayer / 95 * factor;
            Assert.Equal(gain, Save.Score - before, gain / 100);
        }
    }
}
