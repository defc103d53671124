/*
 * Runs whole scenes in simulated time to check game features end to end. Each test loads the menu
 * or starts a run through the GameTest base, then drives it with Host.RunSeconds, clicks, focus
 * changes and direct writes to game state. It then reads the game singletons, the save file and
 * the captured log. Data is the save held in memory, while Saved re-parses the file on disk, so
 * comparing the two shows whether a change was actually written out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GarbeLor;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class FeatureTests : GameTest
{
    static SaveData Data => SaveDataManager.Instance.saveData;
    static string SaveFile => Path.Combine(Application.persistentDataPath, "save.json");
    /// <summary>
    /// Reads save.json afresh on every access, so it sees only what has been written.
    /// File.ReadAllText throws if nothing has been saved yet.
    /// </summary>
    static SaveData Saved => JsonUtility.FromJson<SaveData>(File.ReadAllText(SaveFile));

    [Fact]
    public void FlashbackGlitchesAndShowsNextPhaseCharacterForTwoSeconds()
    {
        // Set before the run starts. LibraryTests expects AudioManager.Play to return null without
        // this flag, and this test looks for the Glitch clip among the playing sources.
        VerificationManager.isChecked = true;
        StartRun();
        var p = PlayerController.Instance;
        var effect = CameraController.Instance.GetComponent<ImageEffectApplier>();
        // With the clock put at 13, the flashback is expected to be running by 0.5 s and gone by
        // 2.1 s, which is about two seconds of effect.
        GameManager.Instance.GameTimer = 13;
        Host.RunSeconds(.5f);
        Assert.True(effect.enabled && p.invinsible && effect.material.GetFloat("_Offset") != 0);
        Assert.Contains(AudioManager.GetNoneLoopAudioSources, s => s.clip.name == "Glitch");
        // During the glitch only the middle character (the next phase's) shows. After it, only the
        // first one shows again.
        Assert.Equal(new[] { false, true, false }, p.characters.Select(c => c.activeSelf));
        Host.RunSeconds(1.6f);
        Assert.False(effect.enabled || p.invinsible);
        Assert.Equal(new[] { true, false, false }, p.characters.Select(c => c.activeSelf));
    }

    [Theory, InlineData(0), InlineData(1), InlineData(2)]
    public void PurchasedPowerupSpawnsAndGivesItsEffect(int kind)
    {
        Load();
        Data.powerupsPurchased.Add(kind);
        Host.Click("Play");
        // The purchased pickup is expected to exist by 15.1 seconds after Play.
        Host.RunSeconds(15.1f);
        var p = PlayerController.Instance;
        var ui = GameUIManager.Instance;
        var pickup = Object.FindObjectOfType<PowerupController>();
        Assert.Equal(kind, pickup.powerupID);
        // Health starts at 40 so that the health pickup shows itself as a jump to 100.
        p.Health = 40;
        // Placed one unit ahead, the pickup meets the runner within the next second. It is then
        // expected to be destroyed, which makes the Object false.
        pickup.transform.position = p.transform.position + Vector3.forward;
        Host.RunSeconds(1);
        Assert.False(pickup);
        // Each line holds for exactly one kind: 0 gives slow motion, 1 gives the shield and 2
        // gives health. For the other two kinds, the effect must be absent.
        Assert.Equal(kind == 0, Time.timeScale < 1 && ui.slowMoUI.activeSelf && ui.slowMoEffect.activeSelf);
        Assert.Equal(kind == 1, p.invinsible && ui.shieldUI.activeSelf);
        Assert.Equal(kind == 2, p.Health == 100 && ui.healthEffect.activeSelf);
        // Six seconds later the timed effects are over. The health effect is not part of this
        // check.
        Host.RunSeconds(6);
        Assert.Equal(1, Time.timeScale);
        Assert.False(p.invinsible || ui.slowMoUI.activeSelf || ui.shieldUI.activeSelf);
    }

    [Fact]
    public void UnpickedPowerupLeavesAfterFifteenSeconds()
    {
        Load();
        Data.powerupsPurchased.Add(1);
        Host.Click("Play");
        Host.RunSeconds(15.1f);
        var pickup = Object.FindObjectOfType<PowerupController>().gameObject;
        // Untouched, the pickup is expected to be gone 15 seconds after it was found, that is,
        // 30.1 s after Play.
        Host.RunSeconds(15);
        Assert.False(pickup);
    }

    [Fact]
    public void NoPowerupSpawnsWhenNonePurchased()
    {
        StartRun();
        Host.RunSeconds(10);
        Assert.False(Object.FindObjectOfType<PowerupController>());
        // An empty purchase list must not make the spawner log an exception.
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void PauseResumeAndFocusLossDuringRun()
    {
        Load();
        // Losing focus in the menu must not pause the game; only the later focus loss during the
        // run does.
        Host.Focus(false);
        Assert.Equal(1, Time.timeScale);
        StartRun();
        var gm = GameManager.Instance;
        GameUIManager.Instance.healthEffect.SetActive(true);
        // Host.Click returns null when the click went through; otherwise it returns a message.
        Assert.Null(Host.Click("Pause"));
        float timer = gm.GameTimer;
        Host.RunSeconds(1);
        // While paused, time is frozen, the listener volume drops to 0.4 and the clock does not
        // move in a full second.
        Assert.Equal((0f, 0.4f, timer), (Time.timeScale, AudioListener.volume, gm.GameTimer));
        Assert.True(gm.pausePanelUI.activeSelf && !gm.gamePanelUI.activeSelf && !GameUIManager.Instance.healthEffect.activeSelf);
        Assert.Null(Host.Click("Resume"));
        Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
        Assert.True(gm.gamePanelUI.activeSelf && !gm.pausePanelUI.activeSelf);
        // Losing and regaining focus must leave the game paused rather than resume it.
        Host.Focus(false);
        Host.Focus(true);
        Assert.True(gm.isPaused && gm.pausePanelUI.activeSelf && Time.timeScale == 0);
    }

    [Fact]
    public void RestartReturnsToMenuWithAdEveryThirdTime()
    {
        Load();
        for (int i = 1; i <= 3; i++)
        {
            Assert.Null(Host.Click("Play"));
            Host.RunSeconds(1);
            Assert.Null(Host.Click("Pause"));
            // The log length is taken before Restart, so the ad check below only sees what this
            // restart logged.
            int from = log.ToString().Length;
            Assert.Null(Host.Click("Restart"));
            Host.RunSeconds(.5f);
            // timesWentToMenu climbs 1, 2, 3 across the loops, and only the third return shows a
            // video ad.
            Assert.Equal(i, Data.timesWentToMenu);
            Assert.Equal(i == 3, log.ToString().Substring(from).Contains("[Ad] video"));
            Assert.Equal(1, Time.timeScale);
            Assert.NotNull(Text("HighScore"));
        }
    }

    [Fact]
    public void WinAfterPhaseThree()
    {
        StartRun();
        // Invinsible keeps the bombs from ending the run while the phases are skipped.
        PlayerController.Instance.invinsible = true;
        for (int i = 0; i < 3; i++)
            NextPhase();
        // Right after the third phase ends, the run has stopped and the shadow is hidden, but the
        // win screen waits about two seconds before it shows.
        Assert.False(GameManager.Instance.isGameRunning || PlayerController.Instance.shadows[0].activeSelf || GameUIManager.Instance.winUI.activeSelf);
        Host.RunSeconds(2.1f);
        Assert.True(GameUIManager.Instance.winUI.activeSelf);
        Assert.Contains("[Movie] Ending Video.mp4", log.ToString());
        Assert.True(RenderSettings.fogColor.g > .8f);
        // By 18.1 s after the win, no bombs may be left.
        Host.RunSeconds(16);
        Assert.False(Object.FindObjectOfType<BombController>());
    }

    [Fact]
    public void PaidPowerupIsSavedOnceAndShownPurchased()
    {
        Load();
        Host.Click("Shop");
        Host.RunSeconds(1);
        // Makes the store report the purchase as paid.
        AppStore.paidForTests = true;
        Assert.Null(Host.Click("BuyShield"));
        // The second click must not add a duplicate, so the saved list stays [1] rather than [1,
        // 1].
        Assert.Null(Host.Click("BuyShield"));
        Assert.Equal(new[] { 1 }, Saved.powerupsPurchased);
        Host.Click("Back");
        Host.RunSeconds(1);
        Host.Click("Shop");
        Host.RunSeconds(1);
        Assert.Equal(("Purchased", "$0.99"), (Text("ShieldPrice"), Text("HealthPrice")));
        Assert.Equal("BuyShield is not interactable", Host.Click("BuyShield"));
    }

    [Fact]
    public void UnpaidPurchaseChangesNothing()
    {
        Load();
        Host.Click("Shop");
        Host.RunSeconds(1);
        foreach (var b in new[] { "SlowMotion", "Shield", "Health" })
            Assert.Null(Host.Click("Buy" + b));
        // Ids 0, 1 and 2 match the buttons clicked in order. Removing \r lets the \n in the
        // expected text match on Windows line ends as well.
        for (int id = 0; id < 3; id++)
            Assert.Contains($"powerup_{id}: not paid\nPurchase of powerup {id} was not completed.", log.ToString().Replace("\r", ""));
        Assert.Empty(Data.powerupsPurchased);
        // A failed purchase must not write a save file at all.
        Assert.False(File.Exists(SaveFile));
        Assert.Equal("$0.99", Text("ShieldPrice"));
    }

    [Fact]
    public void LeaderboardReportsHighScore()
    {
        Load();
        Data.Score = 86421;
        Assert.Null(Host.Click("Leaderboard"));
        // Expects some rank digit, a dot and a space, and then the score that was set.
        Assert.Matches(@"\[Leaderboard high_scores\] .*\d\. 86421", log.ToString());
    }

    [Fact]
    public void ShareButtonsOpenShareAddresses()
    {
        Load();
        Host.Click("Twitter");
        Host.Click("Facebook");
        // Replacing %21 lets the check pass however the exclamation mark was escaped. Spaces are
        // expected as +.
        Assert.Contains("twitter.com/intent/tweet?text=Join+a+thrilling+runner+game+to+catch+the+devil+and+escape+the+black+hole!&lang=en", log.ToString().Replace("%21", "!"));
        Assert.Contains("facebook.com/dialog/feed?app_id=FB app ID&link=https://google.com&picture=picture drive url here&caption=Escape", log.ToString());
    }

    [Fact]
    public void SaveDataSurvivesReload()
    {
        Load();
        Host.Click("Audio");
        StartRun();
        Host.RunSeconds(1);
        Data.powerupsPurchased.Add(2);
        float high = Data.HighScore;
        Assert.True(high > 1);
        // Losing focus is expected to write the save, which Saved then reads back from disk.
        Host.Focus(false);
        Assert.Equal(high, Saved.HighScore);
        Data.timesWentToMenu = 5;
        Load();
        // timesWentToMenu was set after the focus-loss save, yet it must still read 5 after Load.
        // The single StartRun counts as one press of Play, and turning audio off gives Sound
        // false.
        Assert.Equal((high, false, false, 1, 5), (Data.HighScore, Data.Sound, Data.showTutorial, Data.timesPressedPlay, Data.timesWentToMenu));
        Assert.Equal(new[] { 2 }, Data.powerupsPurchased);
        Assert.Equal((0f, "AUDIO OFF"), (AudioListener.volume, Text("AudioText")));
    }

    [Fact]
    public void SceneryFollowsTheRun()
    {
        StartRun();
        var gm = GameManager.Instance;
        var mat = gm.renderers[0].material;
        var step = mat.GetTextureOffset("_MainTex");
        float m = gm.SpeedMultiplier;
        Host.RunSeconds(1 / 60f);
        step = mat.GetTextureOffset("_MainTex") - step;
        // At 60 frames a second, the main texture moves 0.1 × m / 60 in x and m / 60 in y per
        // frame. For example, m = 2 gives 0.00333 and 0.0333.
        Assert.Equal(0.1f * m / 60, step.x, 5);
        Assert.Equal(1f * m / 60, step.y, 4);
        Assert.Equal(gm.SpeedMultiplier, Object.FindObjectOfType<ParticleSystemSpeedController>().GetComponent<ParticleSystem>().main.simulationSpeed, 2);
        var player = gm.player.transform;
        var tube = Object.FindObjectOfType<RotationFollower>().transform;
        // The expected z values are half the total turn so far: turns adding up to 100, 200, 300,
        // 400 and 300 give 50, 100, 150, 200 and 150. The tube must therefore follow half the
        // accumulated turn, even past the 360 wrap.
        foreach (var (turn, z) in new[] { (100, 50), (100, 100), (100, 150), (100, 200), (-100, 150) })
        {
            player.RotateAround(Vector3.zero, Vector3.forward, turn);
            Host.RunSeconds(1 / 60f);
            Assert.Equal(z, tube.eulerAngles.z, 0);
        }
        player.position += Vector3.forward * 5;
        Host.RunSeconds(1 / 60f);
        // The first shadow sits at y = -6 under the player, at the player's z.
        Assert.Equal(new Vector3(0, -6, player.position.z), PlayerController.Instance.shadows[0].transform.position);
        var cam = CameraController.Instance.transform;
        // Measures how far the camera moves in 0.1 s.
        float Moved() { var a = cam.position; Host.RunSeconds(.1f); return Vector3.Distance(a, cam.position); }
        CameraController.Instance.Shake(1.5f);
        // A shake of 1.5 is expected to move the camera more than 0.5 in the first 0.1 s. Three
        // seconds later, it should move under 0.2.
        Assert.True(Moved() > .5f);
        Host.RunSeconds(3);
        Assert.True(Moved() < .2f);
        float lo = 9, hi = -9;
        for (int i = 0; i < 10; i++)
        {
            Host.RunSeconds(1);
            float x = gm.environmentLights[0].transform.position.x;
            // The global curvature tracks the first environment light at -8.75 times its x. For
            // example, x = 0.4 gives -3.5. Over ten seconds the light must swing across more than
            // 4 units.
            Assert.Equal(-8.75f * x, Shader.GetGlobalFloat("_Curvature"), 3);
            lo = System.Math.Min(lo, x);
            hi = Mathf.Max(hi, x);
        }
        Assert.True(hi - lo > 4);
    }

    [Fact]
    public void ResolutionDropsOnlyUnder30Fps()
    {
        int width = Screen.width;
        Load();
        Host.RunSeconds(4);
        Assert.Equal(width, Screen.width);
        // Frames of 1/20 s run the game at 20 fps, under 30, so the width must drop within 2 s.
        // After 40 s more it must settle just under half. From 1080, that means 529 to 540.
        Host.frameLength = 1 / 20f;
        Load();
        Host.RunSeconds(2);
        Assert.True(Screen.width < width);
        Host.RunSeconds(40);
        Assert.InRange(Screen.width, width / 2 - 11, width / 2);
    }

    static void NextPhase()
    {
        GameManager.Instance.GameTimer = 0;
        // One 0.02 s step lets the game see the zeroed clock and move to the next phase.
        Host.RunSeconds(.02f);
    }

    static string Spawns(float seconds)
    {
        // Reads DemonController's private obstacles list by reflection. Seeding seen with its
        // current contents means only obstacles spawned later are reported.
        var list = (List<Transform>)typeof(DemonController).GetField("obstacles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DemonController.Instance);
        var seen = new HashSet<Transform>(list);
        var s = "";
        for (int f = 0; f < seconds * 60; f++)
        {
            Host.RunSeconds(1 / 60f);
            // HashSet.Add is true only the first time, so each new obstacle is classified once.
            foreach (var t in list.Where(seen.Add))
            {
                // Whole-degree angles are tested against 120 first, so 0, 120 and 240 give 'A'.
                // Among the rest, 90 and 270 give 'C', and anything else gives '?'. A non-whole
                // angle gives 'r'. For example, 240.0004 gives 'A' and 37.6 gives 'r'.
                float z = t.eulerAngles.z, r = (int)(z + .5f);
                s += Mathf.Abs(z - r) > .001f ? 'r' : r % 120 == 0 ? 'A' : r % 90 == 0 ? 'C' : '?';
            }
        }
        return s;
    }

    // A: pattern 1 (0/120/240), C: pattern 3 (90/270), forcing pattern 2 (r: 4 random) next
    [Fact]
    public void ObstaclePatternsFollowPhaseAndForcedNext()
    {
        // A fixed seed makes the spawn string the same on every run.
        Random.InitState(3);
        StartRun();
        PlayerController.Instance.invinsible = true;
        // The first 20 s of phase 1 must spawn only pattern 1, at least six times.
        Assert.Matches("^A{6,}$", Spawns(20));
        NextPhase();
        NextPhase();
        var s = "";
        // After each 60 s block, the clock is put back to 90, so the run stays in the same phase.
        for (int i = 0; i < 3; i++, GameManager.Instance.GameTimer = 90)
            s += Spawns(60);
        Assert.Matches("CC.*CC", s);
        // Every CC must be followed by four r's, or by up to three r's at the very end. No '?' is
        // allowed anywhere.
        Assert.DoesNotMatch("CC(?!rrrr|r{0,3}$)|[?]", s);
    }
}
