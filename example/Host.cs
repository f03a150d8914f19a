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
            case "press":
                try { Press(arg); }
                catch (Exception e) { Debug.LogException(e); }
                break;
            case "gui": Engine.Click(arg.Replace("\\n", "\n")); Engine.Frame(); break;
            case "focus": Engine.Focus(true); break;
            case "screen": PrintScreen(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    /// <summary>Two thumbs down at a distance, moved to another, then lifted.</summary>
    static void Gesture(float from, float to)
    {
        foreach (var (d, phase) in new[] { (from, TouchPhase.Began), (to, TouchPhase.Moved), (to, TouchPhase.Ended) })
            Thumbs(d, phase);
    }

    /// <summary>One frame with two thumbs that far apart, in that phase.</summary>
    public static void Thumbs(float distance, TouchPhase phase)
    {
        Input.Set(new[] { Thumb(960 - distance / 2, phase), Thumb(960 + distance / 2, phase) });
        Engine.Frame();
    }

    static Touch Thumb(float x, TouchPhase phase) => new Touch { position = new Vector2(x, 300), phase = phase };

    /// <summary>A button's call, while the button is in view.</summary>
    void Press(string button)
    {
        var s = Scene;
        var words = button.Split(' ');
        var item = words.Length > 1 && int.TryParse(words[1], out var n) && n >= 1 && n <= s.StoreItems.childCount ? s.StoreItems.GetChild(n - 1) : null;
        var panel = new UIPanel[] { s.Unlock, s.Revive, s.Login, s.Settings, s.Store }.FirstOrDefault(p => p.gameObject.activeInHierarchy);
        switch (words[0])
        {
            case "play" when Shown("Play"): s.Scene.StartGame(); break;
            case "menu" when Shown("Menu"): s.Scene.GoToMainMenu(); break;
            case "replay-tutorial" when Shown("Replay Tutorial"): s.Scene.ReplayTutorial(); break;
            case "leaderboard" when Shown("Leaderboard"): s.Navbar.ShowLeaderboard(); break;
            case "achievements" when Shown("Achievements"): s.Navbar.ShowAchievements(); break;
            case "settings" when Shown("Settings"): s.Navbar.ShowSettings(); break;
            case "store" when Shown("Store"): s.Navbar.ShowStore(); break;
            case "close" when panel != null: panel.Hide(); break;
            case "login" when Shown("Login Panel"): s.Login.OnLogin(); break;
            case "revive" when Shown("Revive Panel"): s.Revive.AttemptRevive(); break;
            case "choose" when Shown(item, "Open"): item.GetComponent<BunnyStoreItem>().ChooseAmbience(); break;
            case "unlock" when Shown(item, "Locked"): item.GetComponent<BunnyStoreItem>().TryUnlock(); break;
            case "confirm" when Shown("Unlock Panel"): s.Unlock.Onunlock(); break;
            case "remove-ads" when Shown("Remove Ads"): s.Purchases.BuyRemoveAds(); break;
            case "restore" when Shown("Restore"): s.Purchases.RestorePurchases(); break;
            case "stats" when Shown("Debug Stats"): s.Stats.ToggleControlPanel(); break;
            case "fruit" when Shown("Debug Stats"): s.Stats.ToggleCollectables(); break;
            default: Console.WriteLine("no such button shown: " + button); break;
        }
    }

    static bool Shown(string name) => Engine.Objects.Any(o => o.name == name && o.activeInHierarchy);

    static bool Shown(Transform item, string button) =>
        item != null && Enumerable.Range(0, item.childCount).Any(i => item.GetChild(i).gameObject.activeInHierarchy && item.GetChild(i).name == button);

    /// <summary>What the screen shows: texts and images, sprites, open panels, obstacles in view,
    /// the rabbit's animation, the camera and the frame rate.</summary>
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
        var sprites = all.Select(o => o.GetComponent<SpriteRenderer>()).Where(r => r != null && r.enabled && r.sprite != null).GroupBy(r => r.sprite.name)
            .Select(g => g.Key + (g.Count() > 1 ? $" ({g.Count()})" : "") + (g.Key == "eagle" ? $" at x {g.First().transform.position.x:0.#}" : ""));
        Console.WriteLine("  sprites: " + string.Join(", ", sprites));
        Console.WriteLine("  panels: " + string.Join(", ", all.Where(o => o.GetComponent<UIPanel>() != null).Select(o => o.name)));
        var obstacles = all.Where(o => o.layer == LayerMask.NameToLayer("Obstacles_Group_1"));
        Console.WriteLine("  obstacles: " + string.Join(", ", obstacles.Select(o => $"{o.name} at x {o.transform.position.x:0.#}")));
        var rabbit = all.Select(o => o.GetComponent<SkeletonAnimation>()).FirstOrDefault(a => a != null);
        if (rabbit != null) Console.WriteLine($"  rabbit {rabbit.name}: {rabbit.AnimationName} (alpha {rabbit.Skeleton.A:0.##}) at {rabbit.transform.position}");
        var cam = Camera.main;
        Console.WriteLine($"  camera: {cam.transform.position} size {cam.orthographicSize:0.##}");
        Console.WriteLine($"  frame rate: {Application.targetFrameRate}, vSync: {QualitySettings.vSyncCount}");
    }
}
