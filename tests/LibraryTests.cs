/*
 * Exercises the game's shared helpers inside live scenes. These are AudioManager playback and
 * bookkeeping, the lerp-array extensions, ResourcesTools lookups, MultiKeyDictionary, and
 * IEnumeratorTools timers. Most tests set VerificationManager.isChecked first. The licence test
 * leaves it unset and expects every helper to return a neutral fallback while the run itself goes
 * on.
 */
using System.Collections.Generic;
using System.Linq;
using GarbeLor;
using UnityEngine;
using Xunit;

public class LibraryTests : GameTest
{
    /// <summary>
    /// Compares the printed text of both values, so the tolerance is whatever precision their
    /// ToString gives.
    /// </summary>
    static void Near(object expected, object actual) => Assert.Equal(expected.ToString(), actual.ToString());

    [Fact]
    public void RunPlaysLoopsAndFootstepsThroughAudioManager()
    {
        VerificationManager.isChecked = true;
        StartRun();
        // A run is expected to keep exactly these three looping sources, compared by name in
        // sorted order.
        Assert.Equal(new[] { "AliensWhispering", "Rumble", "Wind" }, AudioManager.GetLoopAudioSources.Select(s => s.name).OrderBy(n => n));
        var steps = new List<AudioSource>();
        for (int i = 0; i < 60; i++)
        {
            Host.RunSeconds(1f / 60);
            steps.AddRange(AudioManager.GetNoneLoopAudioSources.Where(s => s.name == "Foot"));
        }
        Assert.NotEmpty(steps);
        // Every footstep during the first second must have a pitch between 0.72 and 1.08.
        Assert.All(steps, s => Assert.InRange(s.pitch, 0.72f, 1.08f));
        Host.RunSeconds(0.3f);
        // All of them must be destroyed 0.3 s later.
        Assert.All(steps, s => Assert.True(!s));
    }

    [Fact]
    public void PlayAppliesOptionsCallsBackAtClipEndAndPitchFollowsTimeScale()
    {
        VerificationManager.isChecked = true;
        Load();
        var clip = Object.FindObjectOfType<AnimationEventHandler>().footSound;
        var parent = new GameObject("Parent").transform;
        int calls = 0;
        var once = AudioManager.Play(clip, new AudioManager.AudioPlayOptions { position = new Vector3(1, 2, 3), volume = .5f, pitch = 2, blend = 1, priority = 5, parent = parent, callback = () => calls++ });
        var loop = AudioManager.Play(clip, new AudioManager.AudioPlayOptions { loop = true });
        // Each option must land on the created source: volume, pitch, blend as spatialBlend,
        // priority, and parent.
        Assert.Equal((clip, .5f, 2f, 1f, 5, parent, true), (once.clip, once.volume, once.pitch, once.spatialBlend, once.priority, once.transform.parent, once.isPlaying));
        Near(new Vector3(1, 2, 3), once.transform.position);
        Assert.Equal(new[] { once }, AudioManager.GetNoneLoopAudioSources);
        Assert.Equal(new[] { loop }, AudioManager.GetLoopAudioSources);
        // The stub's AudioSource advances by time times pitch. At pitch 2, the 0.08 s mark covers
        // 0.16 s of clip, and 0.15 s covers 0.3 s. The one-shot must still exist at the first mark
        // and be gone, with its callback run once, by the second.
        Host.RunSeconds(0.08f);
        Assert.True(once);
        Host.RunSeconds(0.07f);
        Assert.Equal(1, calls);
        Assert.True(!once);
        // At half time scale, the looping source's pitch must follow to 0.5. It never ends, so the
        // callback count stays 1.
        Time.timeScale = 0.5f;
        Host.RunSeconds(5);
        Assert.True(loop.isPlaying);
        Assert.Equal((0.5f, 1), (loop.pitch, calls));
    }

    [Fact]
    public void EnvironmentTintLerpsBetweenPhaseColours()
    {
        VerificationManager.isChecked = true;
        StartRun();
        // Pausing first keeps the clock where the test sets it, so only the written timer and
        // phase decide the light colour.
        Assert.Null(Host.Click("Pause"));
        GameManager.Instance.normalizedGameTimer = 0.25f;
        Host.RunSeconds(0.1f);
        Near(new Color(0.9f, 0.3f, 0.475f), Object.FindObjectOfType<Light>().color);
        GameManager.Instance.phase = 2;
        Host.RunSeconds(0.1f);
        Near(new Color(0.767f, 0.3f, 0.708f), Object.FindObjectOfType<Light>().color);
    }

    [Fact]
    public void LerpArraysClampAtBothEndsAndBlendWithinPairs()
    {
        VerificationManager.isChecked = true;
        Color[] c = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1) };
        // The index is a position along the array, clamped to both ends. For example, 1.5 is
        // halfway from green to blue, giving (0, 0.5, 0.5).
        Near(c[0], c.ColorLerpArray(-1));
        Near(new Color(0, .5f, .5f), c.ColorLerpArray(1.5f));
        Near(c[2], c.ColorLerpArray(5));
        Vector3[] v = { Vector3.zero, new Vector3(2, 0, 0), new Vector3(2, 4, 0) };
        Near(Vector3.zero, v.Vector3LerpArray(-2));
        // 1.25 is a quarter of the way from (2,0,0) to (2,4,0), giving (2,1,0).
        Near(new Vector3(2, 1, 0), v.Vector3LerpArray(1.25f));
        Near(new Vector3(2, 4, 0), v.Vector3LerpArray(9));
        Vector2[] w = { Vector2.zero, new Vector2(1, 2) };
        Near(new Vector2(.25f, .5f), w.Vector2LerpArray(.25f));
        Near(w[1], w.Vector2LerpArray(3));
        Quaternion[] q = { Quaternion.identity, Quaternion.Euler(0, 90, 0), Quaternion.Euler(0, 180, 0) };
        Assert.Equal(q[0], q.RotationLerpArray(-1));
        // Halfway between 90 and 180 degrees about y gives 135.
        Assert.Equal(135, q.RotationLerpArray(1.5f).eulerAngles.y, 2);
        Assert.Equal(180, q.RotationLerpArray(7).eulerAngles.y, 2);
        float[] f = { 0, 10, 30 };
        Assert.Equal(0, f.FloatLerpArray(-3));
        Assert.Equal(5, f.FloatLerpArray(0.5f), 3);
        // 1.5 is halfway between 10 and 30, giving 20.
        Assert.Equal(20, f.FloatLerpArray(1.5f), 3);
        Assert.Equal(30, f.FloatLerpArray(4), 3);
    }

    [Fact]
    public void ResourcesLoadByExactNameFromSceneList()
    {
        VerificationManager.isChecked = true;
        Load();
        // Lookup by exact name must return the very clip that GameManager holds, not a copy.
        Assert.Same(GameManager.Instance.aliensWhisperingSound, ResourcesTools.Load<AudioClip>("AliensWhispering"));
        Assert.Equal(10, ResourcesTools.Load<AudioClip>("Glitch").length);
        Assert.Equal("Foot", Assert.Single(ResourcesTools.LoadAll<AudioClip>("Foot")).name);
        // The name match is case-sensitive, and an unknown name gives an empty result rather than
        // null.
        Assert.Empty(ResourcesTools.LoadAll<AudioClip>("glitch"));
        Assert.Empty(ResourcesTools.LoadAll<AudioClip>("Jump"));
    }

    [Fact]
    public void RefusedLicenceGivesFallbacksAndRunGoesOnBlack()
    {
        // Here isChecked is left unset.
        StartRun();
        Host.RunSeconds(3);
        Assert.True(GameManager.Instance.isGameRunning);
        // The light is expected black and no loop sources should exist, yet the run keeps going
        // and the flashback still triggers.
        Near(Color.black, Object.FindObjectOfType<Light>().color);
        Assert.Empty(AudioManager.GetLoopAudioSources);
        GameManager.Instance.GameTimer = 13;
        Host.RunSeconds(.5f);
        Assert.True(CameraController.Instance.GetComponent<ImageEffectApplier>().enabled && PlayerController.Instance.invinsible);
        Assert.DoesNotContain("Exception", log.ToString());
        // Every helper then gives a neutral value: Play gives null, and the lerps give black,
        // zero, identity and 0 even for equal inputs. Load and LoadAll both give null; LoadAll
        // does not give an empty array.
        Assert.Null(AudioManager.Play(GameManager.Instance.aliensWhisperingSound));
        var w = new Vector2(1, 1);
        Assert.Equal(Color.black, new[] { Color.white, Color.red }.ColorLerpArray(0.5f));
        Assert.Equal(Vector3.zero, new[] { Vector3.one, Vector3.one }.Vector3LerpArray(0.5f));
        Assert.Equal(Vector2.zero, new[] { w, w }.Vector2LerpArray(0.5f));
        Assert.Equal(Quaternion.identity, new[] { Quaternion.Euler(0, 90, 0), Quaternion.Euler(0, 90, 0) }.RotationLerpArray(0.5f));
        Assert.Equal(0, new[] { 5f, 5f }.FloatLerpArray(0.5f));
        Assert.Null(ResourcesTools.Load<AudioClip>("Glitch"));
        Assert.Null(ResourcesTools.LoadAll<AudioClip>("Glitch"));
    }

    [Fact]
    public void MultiKeyDictionaryLooksUpTwoKeysAndFillsMissingFirstKeyOnRead()
    {
        var d = new MultiKeyDictionary<string, int, float>();
        // Indexing a first key that is not yet there creates its inner dictionary, so this write
        // works.
        d["a"][1] = 2.5f;
        Assert.Equal(2.5f, d["a"][1]);
        Assert.True(d.ContainsKey("a", 1));
        Assert.False(d.ContainsKey("a", 2));
        Assert.False(d.ContainsKey("b", 1));
        // ContainsKey does not add "b", but reading d["c"] adds "c". That is why Keys ends up
        // holding a and c, in that order.
        Assert.False(d.ContainsKey("b"));
        Assert.Empty(d["c"]);
        Assert.Equal(new[] { "a", "c" }, d.Keys);
    }

    [Fact]
    public void TimerGoesFromZeroToExactlyOneThenFinishesAndDelayedCallWaitsScaledTime()
    {
        var values = new List<float>();
        int finishedAfter = -1;
        // The first value, 0, is reported at once, before any time passes. The finish callback
        // runs after the last value, which must be exactly 1.
        IEnumeratorTools.Timer(0.5f, values.Add, new IEnumeratorTools.TimerOptions { onFinishCall = () => finishedAfter = values.Count });
        Assert.Equal(new[] { 0f }, values);
        Host.RunSeconds(1);
        Assert.Equal(1f, values.Last());
        Assert.Equal(values.Count, finishedAfter);
        Assert.Equal(values.OrderBy(v => v), values);
        // The sample before the final 1 must fall short of it, between 0.9 and 0.999.
        Assert.InRange(values[^2], 0.9f, 0.999f);
        bool called = false;
        // At half time scale, WaitForSeconds(1) takes two real seconds, so the call is still
        // pending at 1.9 s and done by 2.1 s.
        Time.timeScale = 0.5f;
        IEnumeratorTools.DelayedCall(() => called = true, new WaitForSeconds(1));
        Host.RunSeconds(1.9f);
        Assert.False(called);
        Host.RunSeconds(0.2f);
        Assert.True(called);
    }
}
