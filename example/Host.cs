// The host's commands: frames, gestures, button calls, immediate-mode clicks, focus and a print of
// the screen. The tests drive the game through the same commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    public readonly GameScene Scene = GameScene.Load();

    public void Do(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "pinch": Gesture(arg == "in" ? 400 : 300, arg == "in" ? 300 : 400); break;
            case "touch": Gesture(400, 400); break;
            case "press": Press(arg); break;
            case "gui": Engine.Click(arg.Replace("\\n", "\n")); Engine.Frame(); break;
            case "focus": Engine.Focus(true); break;
            case "screen": PrintScreen(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    /// <summary>Two thumbs down at a distance, moved to another, then lifted (cancelled).</summary>
    static void Gesture(float from, float to)
    {
        foreach (var (d, phase) in new[] { (from, TouchPhase.Began), (to, TouchPhase.Moved), (to, TouchPhase.Canceled) })
            Thumbs(d, phase);
    }

    /// <summary>One frame with two thumbs that far apart, in that phase.</summary>
    public static void Thumbs(float distance, TouchPhase phase)
    {
        Input.Set(new[] { Thumb(960 - distance / 2, phase), Thumb(960 + distance / 2, phase) });
        Engine.Frame();
    }

    static Touch Thumb(float x, TouchPhase phase) => new Touch { position = new Vector2(x, 300), phase = phase };

    void Press(string button)
    {
        var s = Scene;
        var words = button.Split(' ');
        var item = words.Length > 1 ? s.StoreItems.GetChild(int.Parse(words[1]) - 1).GetComponent<BunnyStoreItem>() : null;
        var navbar = s.Navbar.gameObject.activeSelf;
        switch (words[0])
        {
            case "play" when navbar: s.Scene.StartGame(); break;
            case "menu": s.Scene.GoToMainMenu(); break;
            case "replay-tutorial": s.Scene.ReplayTutorial(); break;
            case "leaderboard" when navbar: s.Navbar.ShowLeaderboard(); break;
            case "achievements" when navbar: s.Navbar.ShowAchievements(); break;
            case "settings" when navbar: s.Navbar.ShowSettings(); break;
            case "store" when navbar: s.Navbar.ShowStore(); break;
            case "close":
                new UIPanel[] { s.Unlock, s.Revive, s.Login, s.Settings, s.Store }.FirstOrDefault(p => p.gameObject.activeSelf)?.Hide();
                break;
            case "login" when s.Login.gameObject.activeSelf: s.Login.OnLogin(); break;
            case "revive" when s.Revive.gameObject.activeSelf: s.Revive.AttemptRevive(); break;
            case "choose" when Shown(item, "Open"): item.ChooseAmbience(); break;
            case "unlock" when Shown(item, "Locked"): item.TryUnlock(); break;
            case "confirm" when s.Unlock.gameObject.activeSelf: s.Unlock.Onunlock(); break;
            case "remove-ads": s.Purchases.BuyRemoveAds(); break;
            case "restore": s.Purchases.RestorePurchases(); break;
            case "stats": s.Stats.ToggleControlPanel(); break;
            case "fruit": s.Stats.ToggleCollectables(); break;
            default: Console.WriteLine("no such button shown: " + button); break;
        }
    }

    static bool Shown(Component item, string button) =>
        Enumerable.Range(0, item.transform.childCount).Any(i => item.transform.GetChild(i).gameObject.activeSelf && item.transform.GetChild(i).name == button);

    /// <summary>What the screen shows: texts and images, open panels, obstacles in view, the
    /// rabbit's animation and the camera.</summary>
    void PrintScreen()
    {
        var all = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (var o in all)
        {
            var text = o.GetComponent<Text>();
            var image = o.GetComponent<Image>();
            if (text != null) Console.WriteLine($"  {o.name}: {text.text.Replace("\n", " ")}");
            else if (image != null) Console.WriteLine($"  {o.name}: [{image.sprite?.name} {image.color} fill {image.fillAmount:0.##}]");
        }
        Console.WriteLine("  panels: " + string.Join(", ", all.Where(o => o.GetComponent<UIPanel>() != null).Select(o => o.name)));
        var obstacles = all.Where(o => o.layer == LayerMask.NameToLayer("Obstacles_Group_1"));
        Console.WriteLine("  obstacles: " + string.Join(", ", obstacles.Select(o => $"{o.name} at x {o.transform.position.x:0.#}")));
        var rabbit = all.Select(o => o.GetComponent<SkeletonAnimation>()).FirstOrDefault(a => a != null);
        if (rabbit != null) Console.WriteLine($"  rabbit {rabbit.name}: {rabbit.AnimationName} (alpha {rabbit.Skeleton.A:0.##}) at {rabbit.transform.position}");
        var cam = Camera.main;
        Console.WriteLine($"  camera: {cam.transform.position} size {cam.orthographicSize:0.##}");
    }
}
