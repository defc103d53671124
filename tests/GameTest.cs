// Shared set-up: each test starts the game as the program does (the example's own scenes, frames through the
// engine stand-in), from a clean engine and an empty save folder; the output is captured for reading.
using System;
using System.IO;
using GarbeLor;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(log);
        Host.Reset();
        Host.frameLength = 1f / 60;
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Scenes.Register();
    }

    /// <summary>Loads a scene by build index and runs a few frames.</summary>
    protected static void Load(int scene = 1)
    {
        Host.LoadScene(scene);
        Host.RunSeconds(0.1f);
    }

    /// <summary>Loads the game scene, presses Play and waits for the run to start (6 s).</summary>
    protected static void StartRun(bool tutorial = false)
    {
        Load();
        SaveDataManager.Instance.saveData.showTutorial = tutorial;
        Assert.Null(Host.Click("Play"));
        Host.RunSeconds(6.5f);
    }

    protected static string Text(string name) => Host.Texts().Find(t => t.name == name).text;

    protected static void Key(KeyCode key, float seconds)
    {
        Host.SetKey(key, true);
        Host.RunSeconds(seconds);
        Host.SetKey(key, false);
        Host.RunSeconds(0.1f);
    }

    public void Dispose()
    {
        VerificationManager.isChecked = false;
        AppStore.paidForTests = false;
        Host.Reset();
        Console.SetOut(console);
    }
}
