using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an unloaded scene and its own data folder; Start builds the
/// scene as the example host does and the test drives it with the host's commands.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Directory.CreateTempSubdirectory("rabbit-runner").FullName;
    protected readonly StringWriter Out = new StringWriter();
    readonly TextWriter _console = Console.Out;
    protected Host Host;
    protected GameScene S => Host.Scene;

    protected GameTest()
    {
        Engine.Unload();
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        System.Environment.SetEnvironmentVariable("SIGNIN_REFUSE", null);
        (Screen.width, Screen.height) = (1920, 1080);
        GlobalGameState.isTutorial = false;
        GlobalGameState.ShouldShowCollectables = true;
        typeof(PurchaseManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Console.SetOut(Out);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Engine.Unload();
        Directory.Delete(DataDir, true);
    }

    /// <summary>Starts the game on preferences saved before, as "key=value".</summary>
    protected void Start(params string[] prefs)
    {
        File.WriteAllLines(Path.Combine(DataDir, "prefs.txt"), prefs);
        Host = new Host();
    }

    /// <summary>A returning player, on the menu.</summary>
    protected void Menu(params string[] prefs)
    {
        Start(prefs.Append("kTutorial=1").ToArray());
        Do("wait 5");
    }

    protected void Do(params string[] commands)
    {
        foreach (var c in commands) Host.Do(c);
    }

    protected static GameObject Shown(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    protected static string Text(string name) => Shown(name)?.GetComponent<Text>()?.text;
    protected string Pref(string key) => File.ReadAllLines(Path.Combine(DataDir, "prefs.txt")).FirstOrDefault(l => l.StartsWith(key + "="))?.Split('=')[1];

    /// <summary>Runs frames until the condition holds, for ten seconds at the most.</summary>
    protected static void Until(Func<bool> condition)
    {
        for (var end = Time.time + 10; !condition(); Engine.Frame()) Assert.True(Time.time < end, "timed out");
    }

    /// <summary>Plays as a player would: a pinch in for a ground obstacle, out for an air one, as
    /// it comes near the rabbit.</summary>
    protected void Auto(float seconds)
    {
        GameObject last = null;
        var handledAt = 0f;
        for (var end = Time.time + seconds; Time.time < end;)
        {
            var player = Engine.Objects.First(o => o.name == "Player").transform.position.x;
            var next = Engine.Objects.Where(o => o.activeInHierarchy && o.layer == LayerMask.NameToLayer("Obstacles_Group_1") && o.transform.position.x > player)
                .OrderBy(o => o.transform.position.x).FirstOrDefault();
            if (next != null && (next != last || Time.time - handledAt > 1) && next.transform.position.x < player + 4.5f)
            {
                (last, handledAt) = (next, Time.time);
                Do(next.transform.position.y < -5 ? "pinch in" : "pinch out");
            }
            else Engine.Frame();
        }
    }
}
