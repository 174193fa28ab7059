using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example's scene the way the program does, with PlayerPrefs in a temporary file.</summary>
internal static class Play
{
    public static string PrefsPath { get; private set; }

    public static void Build(string prefsPath = null)
    {
        PrefsPath = prefsPath ?? Path.Combine(Path.GetTempPath(), "shmup-test-" + Guid.NewGuid().ToString("N") + ".txt");
        Environment.SetEnvironmentVariable("SHMUP_PLAYERPREFS_PATH", PrefsPath);
        GameScene.Build();
    }

    /// <summary>From the start: the picker's Window800, then Return on the title and its delay.</summary>
    public static void StartGame()
    {
        Build();
        PickWindow();
        EngineHost.Press(KeyCode.Return);
        Seconds(1f);
    }

    public static void PickWindow()
    {
        EngineHost.Step(2);
        EngineHost.Click("Window800");
        EngineHost.Step(3);
    }

    /// <summary>The content of the text on the active object of that name.</summary>
    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<TMPro.TMP_Text>().text;
    }

    public static void Seconds(float seconds)
    {
        EngineHost.Step((int)Math.Round(seconds * 60f));
    }

    public static T Get<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindFirstObjectByType<T>(FindObjectsInactive.Include);
    }

    public static GameState State
    {
        get { return Get<GameStateManager>().CurrentState; }
    }

    public static bool Logged(string text)
    {
        return EngineHost.Log.Exists(line => line.Contains(text));
    }
}
