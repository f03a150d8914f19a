/*
 * Drives the game end to end through its scene, one test per thing a player can do. Each test
 * starts the game with optional saved preferences, or reaches the menu, then feeds it scripted
 * steps such as presses, waits, touches and pinches. It then checks what is shown, what is written
 * to preferences and the data folder, what the Play Games platform object keeps, and which lines
 * reach the captured output. Some tests unload the engine and start again to check what survives a
 * restart. Tests that set SIGNIN_REFUSE do so before a start or press whose sign-in is expected to
 * fail, and the refusal text then appears as the toast.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game offers, through the scene as the example host builds it.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Reads the tint of the Image on a shown object, so the object must carry an Image; the life
    /// and bulb checks below compare its alpha or green channel.
    /// </summary>
    static Color ColorOf(string name) => Shown(name).GetComponent<Image>().color;

    /// <summary>Counts, from now on, the times the navbar says it is back.</summary>
    Func<int> NavbarReturns()
    {
        // The tally lives in the closure, so each call starts a fresh count that sees only navbar
        // events raised after the call.
        var count = 0;
        // Hide events carry false and are filtered out, so only returns of the navbar add to the
        // count.
        S.Navbar.OnHideShowNavbarPanel.Where(shown => shown).Subscribe(_ => count++);
        // Handing back a reader rather than the number lets the test read the tally after later
        // steps have run.
        return () => count;
    }

    [Fact]
    public void Launch_TheStoryPlaysThenAReturningPlayerGetsTheMenuInTheSavedWorld()
    {
        // kTutorial=1 marks the tutorial as done, so the menu follows the story; CurrentAmbience=2
        // picks the forest world with the hippie rabbit, and kBestScore=7 must come back as the
        // best score.
        Start("kTutorial=1", "CurrentAmbience=2", "kBestScore=7");
        // The waits add up to a timeline: the story is up at 1 s, the eagle at 3 s and the menu at
        // 5.5 s.
        Do("wait 1");
        Assert.NotNull(Shown("Story"));
        Do("wait 2");
        Assert.NotNull(Shown("Eagle"));
        Do("wait 2.5");
        Assert.Equal("hippie(Clone)", S.Ambience.Rabbit.name);
        Assert.NotNull(Shown("Environment forest(Clone)"));
        // The last argument is a precision of two decimal places, not a tolerance.
        Assert.Equal(7f, Camera.main.orthographicSize, 2);
        Assert.NotNull(Shown("Play"));
        Assert.Equal("7", Text("Best Score"));
    }

    [Fact]
    public void Tutorial_JumpAndDigAreTaughtAndTestedOnObstaclesThenTheFirstRunStarts()
    {
        // No preferences are given, so the tutorial runs instead of the menu.
        Start();
        Do("wait 6");
        Assert.Equal("Place your thumbs in the circle!", Text("Tutorial Message"));
        Do("touch", "wait 0.5");
        Assert.Equal("Pinch-in to jump...", Text("Tutorial Message"));
        // A pinch in jumps and a pinch out digs, each after thumbs are placed; the long waits let
        // the tutorial move on to its obstacle stage.
        Do("pinch in", "wait 3.5", "touch", "wait 0.5", "pinch out", "wait 6.6");
        Assert.Equal("Hitting them hurts!", Text("Tutorial Message"));
        var completions = 0;
        // The subscription is made before the automatic play, so the assertion below proves the
        // completion event is raised exactly once.
        Engine.Objects.First(o => o.name == "Tutorial").GetComponent<TutorialController>().OnTutorialComplete.Subscribe(_ => completions++);
        Auto(12);
        Assert.Equal(1, completions);
        // Completion writes kTutorial=1, and the first real run starts at once with a score of 0
        // and the lives shown.
        Assert.Equal("1", Pref("kTutorial"));
        Assert.False(GlobalGameState.isTutorial);
        Assert.Equal("0", Text("Score"));
        Assert.NotNull(Shown("Lives"));
    }

    [Fact]
    public void ARun_ObstaclesAreClearedAndScoredFruitIsCountedTheSpeedRisesAndTheGroundIsDug()
    {
        Menu();
        Do("press play");
        Auto(40);
        var stats = S.Game.GetGameStats();
        // The score text is the count of cleared obstacles, not distance or fruit.
        Assert.Equal(stats.ObstaclesClearedCount.ToString(), Text("Score"));
        // After 40 s of automatic play every action has been used and at least 18 obstacles
        // cleared.
        Assert.True(stats.Jumps > 0 && stats.Digs > 0 && stats.ObstaclesClearedCount >= 18);
        Assert.True(S.Game.CurrentSpeed > GameConstants.kStartSpeed);
        Assert.True(stats.Distance > 0);
        Assert.NotEqual("", stats.LastCollectableName);
        // The fruit icon's sprite carries the name of the last fruit picked up.
        Assert.Equal(stats.LastCollectableName, Engine.Objects.First(o => o.name == "Fruit Icon").GetComponent<Image>().sprite.name);
        Assert.Contains(Engine.Objects, o => o.name == "Dig Effect(Clone)");
        Assert.Contains("[sound] jump", Out.ToString());
        Assert.Contains("[sound] dig", Out.ToString());
        // No hits shows the automatic play cleared every obstacle it met.
        Assert.Equal(0ul, stats.Hits);
    }

    [Fact]
    public void Lives_AHitCostsALifeAndTheThirdEndsTheRun()
    {
        Menu();
        // With no input the rabbit runs into obstacles; after 5 s exactly one hit has landed.
        Do("press play", "wait 5");
        // A lost life is faded to half alpha; lives not yet lost stay at full alpha.
        Assert.Equal(0.5f, ColorOf("Life 0").a);
        Assert.Equal(1f, ColorOf("Life 1").a);
        // The camera has moved off x = 0 when the hit lands.
        Assert.True(Camera.main.transform.position.x > 0);
        Assert.Contains("[vibrate]", Out.ToString());
        Assert.Contains("[sound] hit", Out.ToString());
        Assert.Equal("1", Text("Run Hits"));
        // By 9 s the third hit has landed, the die animation plays and the run has three hits.
        Do("wait 4");
        Assert.Equal(PlayerAnimation.kDieAnimation, S.Ambience.Rabbit.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Equal(3ul, S.Game.GetGameStats().Hits);
    }

    [Fact]
    public void Revive_AFinishedVideoGivesALifeBackOnceARun()
    {
        Menu();
        // At 10 s the third hit has ended the run and the revive panel is up; pressing revive
        // plays a rewarded video.
        Do("press play", "wait 10", "press revive", "wait 2");
        Assert.Contains("[ads] video rewardedVideo", Out.ToString());
        // The last life is restored to full alpha and the rabbit is running again.
        Assert.Equal(1f, ColorOf("Life 2").a);
        Assert.Equal(PlayerAnimation.kRunAnimation, S.Ambience.Rabbit.GetComponent<SkeletonAnimation>().AnimationName);
        // Six more seconds bring another third hit, and this time the end screen appears with no
        // revive offer, since the revive is given once a run.
        Do("wait 6");
        Assert.Null(Shown("Revive Panel"));
        Assert.NotNull(Shown("End Screen"));
    }

    [Fact]
    public void EndOfRun_TotalsAndBestAreSavedScoreAndCloudSentAndTheEndScreenShown()
    {
        Menu();
        Do("press play");
        // The score is read after the automatic play; the 16 s idle wait that follows takes three
        // hits and ends the run without adding to it.
        Auto(8);
        var score = S.Game.GetGameStats().ObstaclesClearedCount;
        Do("wait 16");
        Assert.Equal(score.ToString(), Text("End Score"));
        Assert.Equal(score.ToString(), Text("Best Score"));
        // No best score was stored before, so this run's score becomes the best.
        Assert.Equal(score.ToString(), Pref("kBestScore"));
        Assert.Equal("3", Pref("kTotalHits"));
        // The run's score reaches the leaderboard and the quick dash achievement is incremented.
        Assert.Equal(score, PlayGamesPlatform.Instance.Kept["score/LEADERBOARD_ID"]);
        Assert.True(PlayGamesPlatform.Instance.Kept.ContainsKey("increment/ACHIEVEMENT_ID_QUICK_DASH"));
        // The end of a run writes a non-empty cloud save blob to the data folder.
        Assert.NotEmpty(File.ReadAllBytes(Path.Combine(DataDir, "bunnyRunBlob1.save")));
        Assert.NotNull(Shown("Play"));
        // The end screen shows a native ad, and starting the next run hides it.
        Assert.Contains("[ads] show native", Out.ToString());
        Do("press play");
        Assert.Contains("[ads] hide native", Out.ToString());
    }

    [Fact]
    public void SignIn_TheCloudSaveIsTakenOnSuccessAndAFailureShowsAnError()
    {
        Menu();
        // Launch up to the menu must not log any exception.
        Assert.DoesNotContain("Exception", Out.ToString());
        // A full idle run ends with three hits, so the totals and cloud blob hold them.
        Do("press play", "wait 16");
        Engine.Unload();
        // With the preferences file removed, the total of 3 after the restart can only come from
        // the cloud save taken at sign-in.
        File.Delete(Path.Combine(DataDir, "prefs.txt"));
        Start("kTutorial=1");
        Do("wait 1");
        Assert.Equal("3", Text("Total Hits"));
        Assert.Equal(3ul, S.Game.GetPlayerGameData().TotalHits);

        Engine.Unload();
        // A refused sign-in shows its message as a toast, and the cloud save is not taken, so the
        // total reads 0.
        System.Environment.SetEnvironmentVariable("SIGNIN_REFUSE", "No connection");
        Start();
        Do("wait 1");
        Assert.Equal("No connection", Text("Toast Message"));
        Assert.Equal("0", Text("Total Hits"));
    }

    [Fact]
    public void LeaderboardAndAchievements_SignedInTheScreenElseTheLoginPanelThatSignsIn()
    {
        // Sign-in is refused before the menu, so the leaderboard and achievements presses open the
        // login panel instead of their screens.
        System.Environment.SetEnvironmentVariable("SIGNIN_REFUSE", "offline");
        Menu();
        var returns = NavbarReturns();
        Do("press leaderboard", "wait 1", "press close", "wait 1", "press achievements", "wait 1");
        // The login panel names the feature that opened it, here the last one pressed.
        Assert.Equal("Login to Google Play Games to access Achievements.", Text("Login Reason"));
        Assert.Null(Shown("Play"));
        Do("press close", "wait 1", "press leaderboard", "wait 1");
        // Clearing the variable lets the login press below succeed.
        System.Environment.SetEnvironmentVariable("SIGNIN_REFUSE", null);
        Do("press login", "wait 1");
        Assert.Null(Shown("Login Panel"));
        Assert.NotNull(Shown("Play"));
        // Three returns: the two closes and the successful login, which closes the panel itself.
        Assert.Equal(3, returns());
        Do("press leaderboard");
        // Once signed in, the leaderboard press opens the platform screen for the leaderboard id.
        Assert.Contains("[play games] leaderboard LEADERBOARD_ID screen", Out.ToString());
        Do("press play", "wait 16");
        // Signed in, the end of the run writes the cloud save.
        Assert.NotEmpty(File.ReadAllBytes(Path.Combine(DataDir, "bunnyRunBlob1.save")));
    }

    [Fact]
    public void Settings_TheRemoveAdsMaskShowsWhenAdsAreRemovedAndClosingBringsTheNavbarBack()
    {
        Menu();
        var returns = NavbarReturns();
        Do("press settings", "wait 1");
        Assert.NotNull(Shown("Settings Panel"));
        // The mask is hidden while ads are still on.
        Assert.Null(Shown("Remove Ads Mask"));
        Do("press close", "wait 1");
        Assert.Null(Shown("Settings Panel"));
        Assert.NotNull(Shown("Play"));
        // A restore of the remove-ads product marks ads as removed without a purchase flow.
        S.Game.GetPlayerGameData().HandleRestore(PurchaseManager.kRemoveAds);
        Do("press settings", "wait 1");
        Assert.NotNull(Shown("Remove Ads Mask"));
        Do("press close", "wait 1");
        // Each close of the settings panel brings the navbar back, giving two returns.
        Assert.Equal(2, returns());
    }

    [Fact]
    public void Store_EveryWorldIsListedAndChoosingAnOpenOneSwapsItAndIsRemembered()
    {
        // These preferences record one extra opened world, ambience 2, besides the meadow.
        Menu("UnlockAmbienceCount=1", "UnlockAmbience_0=2");
        var returns = NavbarReturns();
        Do("press store", "wait 1");
        var items = Enumerable.Range(0, 3).Select(i => S.StoreItems.GetChild(i)).ToList();
        Assert.Equal(new[] { "Meadow", "Forest", "Night" }, items.Select(i => i.GetChild(2).GetComponent<Text>().text));
        // An active fifth child marks an opened world: meadow and forest are open, night is not.
        Assert.Equal(new[] { true, true, false }, items.Select(i => i.GetChild(4).gameObject.activeSelf));
        Assert.Equal("night", items[2].GetChild(0).GetChild(0).GetComponent<Image>().sprite.name);
        // Choosing 2 picks the forest; the panel closes and the forest rabbit and obstacles
        // replace the meadow ones.
        Do("press choose 2", "wait 1");
        Assert.Null(Shown("Store Panel"));
        Assert.Equal("hippie(Clone)", S.Ambience.Rabbit.name);
        Assert.NotNull(Shown("Obstacles forest(Clone)"));
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Environment meadow(Clone)");
        // The choice is saved, so the next launch starts in the forest.
        Assert.Equal("2", Pref("CurrentAmbience"));
        Do("press store", "wait 1", "press close", "wait 1");
        Assert.Equal(2, returns());
        Do("press play");
        // A run still clears obstacles in the newly chosen world.
        Auto(8);
        Assert.True(S.Game.GetGameStats().ObstaclesClearedCount > 0);
    }

    [Fact]
    public void Unlock_EnoughFruitUnlocksTheWorldAndTooLittleGivesAnError()
    {
        // The player holds 5 of fruit 0 and 2 of fruit 1.
        Menu("Collectables,0=5", "Collectables,1=2");
        Do("press store", "wait 1", "press unlock 2", "wait 1");
        Assert.Equal("Forest", Text("Unlock Title"));
        // The forest costs 3 of fruit 0 and 2 of fruit 1, and the held row shows the 5 owned.
        Assert.Equal(("3", "2"), (Text("Required 0"), Text("Required 1")));
        Assert.Equal("5", Engine.Objects.First(o => o.name == "Held").GetComponent<Text>().text);
        Do("press confirm", "wait 0.5");
        Assert.Equal("Congrats! Forest unlocked...", Text("Toast Message"));
        // Confirming spends the cost: 5 − 3 = 2 of fruit 0 remain.
        Assert.Equal(2ul, S.Game.GetPlayerGameData().GetCollectableCount(0));
        // The unlock is saved and the forest's store item now shows as opened.
        Assert.Equal("2", Pref("UnlockAmbience_0"));
        Assert.True(S.StoreItems.GetChild(1).GetChild(4).gameObject.activeSelf);

        // After the toast fades, night asks for more than the fruit left, so an error toast shows
        // and the unlock panel stays open.
        Do("wait 3", "press unlock 3", "wait 1", "press confirm", "wait 0.5");
        Assert.Equal("You do not have enough items to unlock Night.", Text("Toast Message"));
        Assert.NotNull(Shown("Unlock Panel"));

        // The meadow has no requirement rows, so its confirm succeeds with whatever fruit is held.
        S.Unlock.Init(S.Game.GetPlayerGameData(), S.Ambience.GetAmbience(0));
        Assert.Null(Shown("Required 0"));
        Do("press confirm", "wait 0.5");
        Assert.Equal("Congrats! Meadow unlocked...", Text("Toast Message"));
    }

    [Fact]
    public void RemoveAds_TheStoreAnswersUnpaidAndAGrantedPurchaseBlocksAdsAndIsSaved()
    {
        Menu();
        // The store here answers the purchase as unpaid, so a failure toast shows and ads stay on.
        Do("press settings", "wait 1", "press remove-ads", "wait 0.5");
        Assert.Equal("Purchase failed!", Text("Toast Message"));
        Assert.False(S.Game.GetPlayerGameData().BlockAds);
        // Processing the purchase directly grants the product and saves BlockAds=1.
        S.Purchases.ProcessPurchase(new PurchaseEventArgs(new Product(PurchaseManager.kRemoveAds, ProductType.NonConsumable)));
        Assert.Equal("1", Pref("BlockAds"));
        Engine.Unload();
        System.Environment.SetEnvironmentVariable("SIGNIN_REFUSE", "offline");
        // A new host after unload, with sign-in refused, must read the removal from local
        // preferences alone.
        Host = new Host();
        Do("wait 1");
        Assert.True(S.Game.GetPlayerGameData().BlockAds);
    }

    [Fact]
    public void BackToTheFront_TheRunPausesCountsDownAndResumes()
    {
        Menu();
        Do("press play");
        Auto(6);
        // Bringing the game back into focus mid-run pauses scrolling and shows a countdown.
        Do("focus", "wait 0.1");
        Assert.NotNull(Shown("Countdown"));
        Assert.Equal(ScrollState.eScrollState_Pause, S.Game.GetScrollState());
        Do("wait 3.6");
        Assert.Contains("[sound] countdown", Out.ToString());
        // By 3.6 s the countdown sound has played and the third bulb is lit green.
        Assert.Equal(1f, ColorOf("Bulb 2").g);
        Do("wait 2");
        // About 5.6 s after focus the run plays again, and automatic play resumes without a hit.
        Assert.Equal(ScrollState.eScrollState_Play, S.Game.GetScrollState());
        Auto(4);
        Assert.Equal(0ul, S.Game.GetGameStats().Hits);
    }

    [Fact]
    public void ReplayTutorialAndMainMenu()
    {
        Menu();
        // Replaying the tutorial from the menu hides the menu and restarts the thumb prompt.
        Do("press replay-tutorial", "wait 2");
        Assert.True(GlobalGameState.isTutorial);
        Assert.Equal("Place your thumbs in the circle!", Text("Tutorial Message"));
        Assert.Null(Shown("Play"));
        // The menu press leaves the tutorial for the menu, with no lives shown.
        Do("press menu", "wait 1");
        Assert.NotNull(Shown("Play"));
        Assert.Null(Shown("Lives"));
    }

    [Fact]
    public void DebugStats_FiguresFollowTheRunAndTheControlPanelActs()
    {
        Menu();
        Do("press play");
        Auto(8);
        var stats = S.Game.GetGameStats();
        // The debug figures mirror the run stats; after 8 s of automatic play the speed reads 20.
        Assert.Equal((stats.Jumps.ToString(), stats.Digs.ToString(), "20"), (Text("Run Jumps"), Text("Run Digs"), Text("Run Speed")));
        // The fruit press switches the panel from this run's fruit to total fruit.
        Do("press fruit");
        Assert.NotNull(Shown("Total Fruit"));
        Assert.Null(Shown("Run Fruit"));
        // The debug buttons buy the test product, answered unpaid, delete the cloud blob and log
        // out of Play Games.
        Do("press stats", "gui test\\nBuy\\nnon-consumable", "wait 0.2", "gui Delete Cloud Data", "gui Services logout");
        Assert.Contains("testnonconsumable_001: unpaid", Out.ToString());
        Assert.Contains("[cloud] deleted bunnyRunBlob1", Out.ToString());
        Assert.False(PlayGamesPlatform.Instance.authenticated);
        Do("gui Clear Preferences");
        // Clearing preferences removes every key, including the tutorial flag.
        Assert.Null(Pref("kTutorial"));
    }

    [Fact]
    public void FrameRateTest_ItsButtonsSetTheFrameRateAndVSync()
    {
        Start();
        // The debug buttons set the target frame rate to 30 and turn vertical sync off.
        Do("gui 30 fps", "wait 0.1");
        Assert.Equal(30, Application.targetFrameRate);
        Do("gui Do Not Syc", "wait 0.1");
        Assert.Equal(0, QualitySettings.vSyncCount);
    }

    [Fact]
    public void PushNotifications_AreSetUpAtLaunch()
    {
        Start();
        Do("wait 0.1");
        // Push notifications are set up during launch with the configured app id.
        Assert.Contains("[push] set up for YOUR_ONESIGNAL_APP_ID", Out.ToString());
    }

    [Fact]
    public void SceneParts_WorkOnTheStandIns()
    {
        Menu();
        Do("press play", "wait 3");
        var ground = Engine.Objects.First(o => o.name == "Ground").GetComponent<MeshRenderer>().sharedMaterial;
        // The ground scrolls by moving its texture offset, not its transform.
        Assert.NotEqual(0f, ground.GetTextureOffset("_MainTex").x);

        var panels = new GameObject("Panels").AddComponent<UIPanelManager>();
        panels.Show(S.Settings);
        // Showing the store after settings replaces the settings panel, so only the store is up a
        // second later.
        panels.Show(S.Store, -1);
        Do("wait 1");
        Assert.Null(Shown("Settings Panel"));
        Assert.NotNull(Shown("Store Panel"));

        var pointer = Engine.Objects.First(o => o.name == "Input").GetComponent<PointerController>();
        var taps = "";
        pointer.GetScreenAreaTapObservable().Subscribe();
        pointer.OnScreenLeftHalfTapped.Subscribe(_ => taps += "left ");
        pointer.OnScreenRightHalfTapped.Subscribe(_ => taps += "right");
        // One tap near the left edge and one far right, each followed by a frame, must each raise
        // only its own half's event, in order.
        Input.Tap(new Vector3(100, 50, 0));
        Engine.Frame();
        Input.Tap(new Vector3(1500, 50, 0));
        Engine.Frame();
        Assert.Equal("left right", taps);

        var wheel = new GameObject("Wheel");
        // The object is kept inactive so the private text field can be set by reflection before
        // the component's enable logic runs.
        wheel.SetActive(false);
        var effect = wheel.AddComponent<TextSpiningWheelEffect>();
        var text = new GameObject("Wheel Text").AddComponent<Text>();
        typeof(TextSpiningWheelEffect).GetField("_currentText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(effect, text);
        wheel.SetActive(true);
        Do("wait 1.1");
        Assert.Equal(Vector3.one, text.transform.localScale);
        // Expected height is Screen.width / 8, an integer division, plus a tenth of a quarter
        // width; for a width of 1600 that is 200 + 40 = 240.
        Assert.Equal(Screen.width / 8 + 0.1f * Screen.width / 4f, text.transform.position.y, 3);

        new FlixyLeaderboard().ShowUI();
        // Showing the leaderboard UI through FlixyLeaderboard writes its marker line to the
        // output.
        Assert.Contains("### ShowUI", Out.ToString());
    }
}
