/*
 * Checks game rules by driving stats, saved data, speed steps and pools directly, with no scene
 * steps or frame loop. Each test gets its own subjects for obstacle passes, fruit pickups and
 * hits, and its own PlayerControl; Feed wires these into a GameStats. Pass performs a jump or
 * slide before signalling a pass, so the rules see an action ahead of each obstacle.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>Rules that need no frame loop: stats, saved data, speed steps, pools.</summary>
public class RulesTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with fresh subjects, stats
    /// and control.
    /// </summary>
    readonly Subject<Collider2D> _passed = new Subject<Collider2D>(), _collected = new Subject<Collider2D>();
    readonly Subject<int> _hits = new Subject<int>();
    readonly GameStats _stats = new GameStats();
    readonly PlayerControl _control = new GameObject("rabbit").AddComponent<PlayerControl>();

    public RulesTests() { Feed(_stats); }

    void Feed(GameStats stats) =>
        stats.Init(_control, _passed, _collected, _hits, new GameObject("player").AddComponent<ScrollingMeasurements>());

    /// <summary>
    /// Input is switched on before the action, then the pass is signalled with a null collider.
    /// </summary>
    void Pass(bool jump = true)
    {
        _control.ListenToControlInput(true);
        if (jump) _control.Jump(); else _control.Slide();
        _passed.OnNext(null);
    }

    [Fact]
    public void AnObstaclePassedCountsWithAnActionButNotRightAfterAHit()
    {
        // A pass with no action before it adds nothing to the cleared count.
        _passed.OnNext(null);
        Assert.Equal(0ul, _stats.ObstaclesClearedCount);
        _control.ListenToControlInput(true);
        _control.Slide();
        Assert.Equal(1ul, _stats.Digs);

        // A hit lands, and the jump made in the following Pass leaves Jumps at 0.
        _hits.OnNext(0);
        Pass();
        Assert.Equal(0ul, _stats.Jumps);
        Assert.Equal(1ul, _stats.Hits);
        Pass();
        // The second Pass brings the cleared count to 2.
        Assert.Equal(2ul, _stats.ObstaclesClearedCount);
    }

    [Fact]
    public void ARunAddsToTheTotalsAndACloudSaveReadsBackUnlessItIsBehind()
    {
        Pass();
        Pass(jump: false);
        // A collider named Mango counts as fruit index 4.
        _collected.OnNext(new GameObject("Mango").AddComponent<BoxCollider2D>());
        var data = new PlayerGameData();
        data.Load();
        byte[] saved = null;
        data.OnCloudSave.Subscribe(b => saved = b);
        // Updating twice with one run adds the run twice to the totals, 2 + 2 = 4 obstacles and 2
        // fruit, while the best score stays at the run's 2.
        data.UpdatePlayerStats(_stats, false);
        data.UpdatePlayerStats(_stats, false);
        Assert.Equal(2ul, data.BestScore);
        Assert.Equal(4ul, data.TotalObstaclesClearedCount);
        Assert.Equal(2ul, data.GetCollectableCount(4));

        PlayerPrefs.DeleteAll();
        var fresh = new PlayerGameData();
        fresh.Load();
        // The blob last sent to the cloud restores jumps, digs, best score and fruit into data
        // with empty preferences.
        fresh.LoadFromCloud(saved);
        Assert.Equal((2ul, 2ul, 2ul, 2ul), (fresh.TotalJumps, fresh.TotalDigs, fresh.BestScore, fresh.GetCollectableCount(4)));

        Pass();
        // A third clear lifts the best score to 3, and loading the older blob does not lower it.
        data.UpdatePlayerStats(_stats, true);
        var ahead = data.BestScore;
        data.LoadFromCloud(saved);
        Assert.Equal(3ul, ahead);
        Assert.Equal(3ul, data.BestScore);
    }

    [Fact]
    public void TheSpeedRisesAtTheMilestonesAndStopsAtTheLimit()
    {
        var go = new GameObject("game");
        // The object is inactive so the controller's own start-up does not run; the speed starts
        // at 0.
        go.SetActive(false);
        var game = go.AddComponent<GameController>();
        Feed(game.GetGameStats());
        var state = new Subject<bool>();
        new SpeedManager(game, state);
        state.OnNext(true);
        // The speed rises by 1 after the fifth clear and again after the twelfth.
        for (var i = 0; i < 4; i++) Pass();
        Assert.Equal(0f, game.CurrentSpeed);
        Pass();
        Assert.Equal(1f, game.CurrentSpeed);
        for (var i = 0; i < 6; i++) Pass();
        Assert.Equal(1f, game.CurrentSpeed);
        Pass();
        Assert.Equal(2f, game.CurrentSpeed);

        // From 2, this step reaches one below the limit; 60 more clears then stop exactly at the
        // limit.
        game.IncrementSpeed(GameConstants.kLimitSpeed - 3);
        for (var i = 0; i < 60; i++) Pass();
        Assert.Equal(GameConstants.kLimitSpeed, game.CurrentSpeed);
    }

    [Fact]
    public void APoolGivesTakesBackAndReleasesAll()
    {
        var pool = new GameObject("pool").AddComponent<GameObjectPool>();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        pool.Init(null, new List<GameObject> { a, b });
        // Objects come out in the order given, and an empty pool returns null.
        Assert.Same(a, pool.Get());
        Assert.Same(b, pool.Get());
        Assert.Null(pool.Get());
        pool.Add(a);
        Assert.Equal((1, 1), (pool.Count(PoolType.eUsed), pool.Count(PoolType.eFree)));
        // Releasing all moves every used object back to free.
        pool.ReleaseAll();
        Assert.Equal((0, 2), (pool.Count(PoolType.eUsed), pool.Count(PoolType.eFree)));
    }
}
