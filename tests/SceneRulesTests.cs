/*
 * Checks the rules the player-facing features rest on inside the running scene. Most tests reach
 * the menu or a fresh start, find a component by object name, and drive it directly or through
 * scripted steps. They then compare pool counts, positions, kept values or lines in the captured
 * output. The Until helper waits on a condition, so timing rests on scene state rather than on
 * fixed waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on, in the scene the host builds.</summary>
public class SceneRulesTests : GameTest
{
    [Fact]
    public void TheRangeLimiterSpawnsAtTheStartReplacesOnExitAndStopsAfterTheLastDrains()
    {
        Menu();
        Do("press play");
        var pool = S.Ambience.ObstaclesScrollingGroup.ObjectPool;
        Until(() => pool.Count(PoolType.eUsed) == 1);
        // The first obstacle group appears at x = 20, to the nearest whole unit.
        Assert.Equal(20f, pool.ObjectAt(PoolType.eUsed, 0).transform.position.x, 0);
        Until(() => pool.ObjectAt(PoolType.eUsed, 0).transform.position.x < -19);
        // Once it passes −19 a replacement appears near 20, and only one group is ever in use.
        Until(() => pool.ObjectAt(PoolType.eUsed, 0).transform.position.x > 19);
        Assert.Equal(1, pool.Count(PoolType.eUsed));

        // Resetting with true lets the groups drain; scrolling stops only when none is in use and
        // every group in the obstacle layer is inactive.
        S.Ambience.ObstaclesScrolling.Reset(true);
        Until(() => S.Ambience.ObstaclesScrolling.GetScrollState() == ScrollState.eScrollState_Stop);
        Assert.Equal(0, pool.Count(PoolType.eUsed));
        Assert.True(Engine.Objects.Where(o => o.layer == LayerMask.NameToLayer("Obstacles_Group_1")).All(o => !o.activeSelf));
    }

    [Fact]
    public void APinchReadsInAndOutNotBelowTheThresholdAndAnEndedOrACancelledTouchResetsIt()
    {
        Start();
        Do("wait 0.1");
        var pinches = new List<bool>();
        Engine.Objects.First(o => o.name == "Input").GetComponent<TouchController>().OnPinchGesture.Subscribe(pinches.Add);
        Do("pinch in", "pinch out");
        Host.Thumbs(400, TouchPhase.Began);
        // Moving thumbs from 400 to 360 apart stays under the pinch threshold, so only the
        // scripted in and out were read.
        Host.Thumbs(360, TouchPhase.Moved);
        Host.Thumbs(360, TouchPhase.Canceled);
        Assert.Equal(new[] { true, false }, pinches);

        Host.Thumbs(400, TouchPhase.Began);
        // Closing from 400 to 300 reads as a pinch in (true).
        Host.Thumbs(300, TouchPhase.Moved);
        // A new Began without a lift does not reset the gesture, so the same move is not read
        // again.
        Host.Thumbs(400, TouchPhase.Began);
        Host.Thumbs(300, TouchPhase.Moved);
        Assert.Equal(3, pinches.Count);
        foreach (var lift in new[] { TouchPhase.Ended, TouchPhase.Canceled })
        {
            // An ended or a cancelled touch resets the gesture, so each following close reads as a
            // new pinch in.
            Host.Thumbs(300, lift);
            Host.Thumbs(400, TouchPhase.Began);
            Host.Thumbs(300, TouchPhase.Moved);
        }
        Assert.Equal(new[] { true, false, true, true, true }, pinches);
    }

    [Fact]
    public void TheDiggerMakesEffectsWhileDiggingRecyclesThemAtTheTriggersAndClearsThemOnReset()
    {
        Menu();
        // A pinch out during the run makes the rabbit dig, which spawns dig effects.
        Do("press play", "wait 2", "pinch out", "wait 0.2");
        var pool = S.Ambience.Digger.GetComponent<ObjectScrollingPool>();
        var effects = Engine.Objects.Where(o => o.name == "Dig Effect(Clone)" && o.activeSelf).ToList();
        Assert.NotEmpty(effects);
        // Every active effect is a used object in the digger's pool.
        Assert.Equal(effects.Count, pool.Count(PoolType.eUsed));
        Until(() => effects.All(e => !e.activeSelf));
        Assert.Equal(0ul, S.Game.GetGameStats().Hits);
        // Each effect goes inactive at the triggers without causing a hit, and returns to the free
        // side.
        Assert.True(pool.Count(PoolType.eFree) >= effects.Count);

        Do("pinch out", "wait 0.2");
        Assert.NotEqual(0, pool.Count(PoolType.eUsed));
        // Resetting the digger mid-dig returns all used effects at once.
        S.Ambience.Digger.Reset();
        Assert.Equal(0, pool.Count(PoolType.eUsed));
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Dig Effect(Clone)" && o.activeSelf);
    }

    /// <summary>
    /// Supplies a product list holding only the remove-ads product, built with a true third
    /// argument; purchases do nothing and no extensions are given.
    /// </summary>
    class OwnedStore : IStoreController, IExtensionProvider
    {
        public ProductCollection products { get; } = new ProductCollection(new[] { new Product(PurchaseManager.kRemoveAds, ProductType.NonConsumable, true) });
        public void InitiatePurchase(Product product) { }
        public T GetExtension<T>() where T : IStoreExtension => default;
    }

    [Fact]
    public void AnUnknownProductIsRefusedAndOwnedProductsAreRestoredAtInitialisation()
    {
        Menu();
        // An unknown id is logged and grants nothing.
        S.Purchases.ProcessPurchase(new PurchaseEventArgs(new Product("com.example.unknown", ProductType.Consumable)));
        Assert.Contains("Unrecognized product", Out.ToString());
        Assert.False(S.Game.GetPlayerGameData().BlockAds);
        var store = new OwnedStore();
        // Initialising with a store that already lists remove-ads restores it and blocks ads.
        S.Purchases.OnInitialized(store, store);
        Assert.True(S.Game.GetPlayerGameData().BlockAds);
    }

    [Fact]
    public void TheEndScreenAdTakesTheLargestUnitThatFitsAndNoneOnANarrowScreen()
    {
        Start();
        // Each size is set before a new ad object shows the end-screen native ad.
        foreach (var (w, h) in new[] { (1920, 1080), (1200, 600), (1200, 300), (1000, 1080) })
        {
            (Screen.width, Screen.height) = (w, h);
            new GameObject("Ad").AddComponent<Admob>().ShowEndGameScreenNativeAds();
        }
        var shown = Out.ToString().Split('\n').Where(l => l.StartsWith("[ads] show native")).ToArray();
        // The largest unit that fits is taken; its x is 0.7 of the width, 1344 of 1920 and 840 of
        // 1200, and the 1000-wide screen gets none.
        Assert.Equal(new[] {
            "[ads] show native YOUR_NATIVE_LARGE_AD_UNIT_ID 480x378 at (1344, 0)",
            "[ads] show native YOUR_NATIVE_MEDIUM_AD_UNIT_ID 300x210 at (840, 0)",
            "[ads] show native YOUR_NATIVE_SMALL_AD_UNIT_ID 300x105 at (840, 0)" }, shown);
    }

    [Fact]
    public void AchievementsReportTheThresholdsReachedAndDistanceProgressCappedAt100()
    {
        // Totals of 60 jumps, 29 hits and 250 distance decide which achievements are reported.
        Start("kTotalJumps=60", "kTotalHits=29", "kTotalDistance=250");
        Do("wait 0.1");
        var achievements = Engine.Objects.First(o => o.name == "Android").GetComponent<PlayServicesAchievements>();
        // The update runs as a coroutine, so the wait lets it finish before the kept values are
        // read.
        achievements.StartCoroutine(achievements.UpdateAchievements(new GameStats(), S.Game.GetPlayerGameData()));
        Do("wait 3");
        var kept = PlayGamesPlatform.Instance.Kept;
        Assert.Equal(100, kept["progress/ACHIEVEMENT_ID_PRACTICE"]);
        Assert.False(kept.ContainsKey("progress/ACHIEVEMENT_ID_POGO_STICK"));
        Assert.False(kept.ContainsKey("progress/ACHIEVEMENT_ID_PERSISTENT"));
        // A distance of 250 gives quick dash 100, capped, and seasoned sprinter 50.
        Assert.Equal(100, kept["increment/ACHIEVEMENT_ID_QUICK_DASH"]);
        Assert.Equal(50, kept["increment/ACHIEVEMENT_ID_SEASONED_SPRINTER"]);
    }

    [Fact]
    public void AnUnlockSpendsTheFruitAndALocalReloadKeepsBoth()
    {
        Start("Collectables,0=5", "Collectables,1=4");
        // Unlocking ambience index 1, whose id is 2, costs 3 of fruit 0 and 2 of fruit 1.
        S.Game.GetPlayerGameData().UnlockAmbience(S.Ambience.GetAmbience(1));
        var reloaded = new PlayerGameData();
        reloaded.Load();
        Assert.True(reloaded.IsAmbienceUnlocked(2));
        Assert.False(reloaded.IsAmbienceUnlocked(3));
        // A new data object loaded from preferences sees the unlock and 5 − 3 = 2 and 4 − 2 = 2
        // fruit left.
        Assert.Equal((2ul, 2ul), (reloaded.GetCollectableCount(0), reloaded.GetCollectableCount(1)));
    }

    [Fact]
    public void TheReviveIsOfferedOnceEachRunAndTheEndVideoPlaysEveryThirdGameUnlessAdsAreRemoved()
    {
        Menu();
        Func<int> endVideos = () => Out.ToString().Split('\n').Count(l => l == "[ads] video video");
        for (var game = 1; game <= 3; game++)
        {
            Do("press play", "wait 10");
            Assert.NotNull(Shown("Revive Panel"));
            Do("wait 6");
            // Integer division gives 0, 0, 1: the end video plays only after the third game.
            Assert.Equal(game / 3, endVideos());
        }
        S.Game.GetPlayerGameData().HandleRestore(PurchaseManager.kRemoveAds);
        for (var game = 1; game <= 3; game++) Do("press play", "wait 16");
        // With ads removed, three more games add no video, so the count stays 1.
        Assert.Equal(1, endVideos());
    }
}
