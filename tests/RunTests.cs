/*
 * Tests of the main flow of play, from the splash and tutorial slides through driving, scoring,
 * crashes and the offers that follow. They also cover pause, retry, ads and saving. Each test
 * launches through GameTest and plays with clicks, lane presses and timed waits. It then checks UI
 * sections, open objects, time scale and the saved data. Several tests measure car positions
 * before and after a wait to show whether cars are moving.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
    [Fact]
    public void SplashOpensTheGameAtTheMainMenu()
    {
        // Launches without waiting, so the splash can be seen before it closes within a second.
        Scenes.Launch(0);
        Assert.True(Open("Splash"));
        Player.Wait(1f);
        Assert.False(Open("Splash"));
        Assert.Equal((int)UiManager.UiSection.MainMenu, UiManager.instance.currentUI);
        Assert.True(Open("Play") && Open("Tutorial"));
        // Section 1 is both the current and the previous section at start.
        UiManager.instance.OpenUi((int)UiManager.UiSection.MainMenu);
        Assert.True(Open("MainMenu") && Open("Play"));
    }

    [Fact]
    public void PlayShowsTheSlidesThenCarsComeUpTheLanes()
    {
        Launch();
        Gm.debug = true;
        Click("Play");
        Assert.True(Open("Slide0"));
        // Time stands still while the slides show, and runs again after the third Next.
        Assert.Equal(0f, Time.timeScale);
        Click("Next");
        Assert.True(Open("Slide1") && !Open("Slide0"));
        Click("Next");
        Click("Next");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("0", Gm.scoreUI.text);
        var car = WaitForCar();
        float y = car.transform.position.y;
        Player.Wait(1f);
        Assert.True(car.transform.position.y > y);
        // The slides are kept apart from the whole tutorial: the shop stays hidden until that is
        // done, and the slides are not shown again.
        Restart();
        Assert.False(Open("Shop"));
        Click("Play");
        Assert.False(Open("Slide0"));
        Assert.True(Gm.GameRunning);
    }

    [Fact]
    public void ACarReachingTheScoreAreaScoresAndCounts()
    {
        Launch();
        StartRun();
        for (int i = 0; i < 1200 && Gm.score == 0; i++) Host.Frame(Player.FrameTime);
        // The first car to reach the score area gives 100 points and counts as one car this run.
        Assert.Equal(100f, Gm.score);
        Assert.Equal("100", Gm.scoreUI.text);
        Assert.Equal(1, Gm.currentRun.totalCarsThisRun);
    }

    [Fact]
    public void HoldingALaneStopsItsCarsAndReleasingLetsThemGo()
    {
        Launch();
        StartRun();
        var car = WaitForCar();
        Player.Press(LaneOf(car));
        // The wait lets the held car come to a stop before its position is taken; a further second
        // must leave it unchanged.
        Player.Wait(1.5f);
        float y = car.transform.position.y;
        Player.Wait(1f);
        Assert.False(car.isMoving);
        Assert.Equal(y, car.transform.position.y);
        Player.Release();
        Player.Wait(1f);
        Assert.True(car.isMoving);
        Assert.True(car.transform.position.y > y + 0.5f);
    }

    [Fact]
    public void DoubleTapBoostsOnceUntilTheBoostRecharges()
    {
        Launch();
        StartRun();
        var car = WaitForCar();
        float speed = car.speed;
        var lane = car.ls;
        Player.DoubleTap(LaneOf(car));
        // A double tap doubles the car's speed for about a second and empties the lane's boost.
        Assert.Equal(speed * 2, car.speed);
        Assert.False(lane.boostReady);
        Player.Wait(1.1f);
        Assert.Equal(speed, car.speed);
        // A double tap while recharging does nothing: speed stays, and the taps do not hold the
        // car.
        Player.DoubleTap(LaneOf(car));
        Assert.Equal(speed, car.speed);
        Assert.True(car.isMoving);
        Player.Wait(2f);
        Assert.True(lane.boostReady);
        Player.DoubleTap(LaneOf(car));
        Assert.Equal(speed * 2, car.speed);
        // A lane that recharges before its boost ends does not boost a boosted car again.
        Gm.boostRechargeTime = 0.3f;
        Player.Wait(3f);
        car = WaitForCar();
        speed = car.speed;
        Player.DoubleTap(LaneOf(car));
        Player.Wait(0.4f);
        Player.DoubleTap(LaneOf(car));
        Assert.Equal(speed * 2, car.speed);
        Player.Wait(1f);
        Assert.Equal(speed, car.speed);
    }

    [Fact]
    public void ACrashEndsTheRunPaysCoinsAndSavesTheHighScore()
    {
        Launch();
        StartRun();
        for (int i = 0; i < 1200 && Gm.score == 0; i++) Host.Frame(Player.FrameTime);
        Gm.currentRun.coinsCollected = 3;
        Crash();
        Player.Wait(1f);
        Assert.Equal((int)UiManager.UiSection.Retry, UiManager.instance.currentUI);
        Assert.True(Open("LoseScreen"));
        // The three coins collected are paid at the crash, and the 100 score is saved as the high
        // score.
        Assert.Equal(3, Data.currency);
        Assert.Equal(100f, Saved().highScore);
        Assert.Contains("best score 100", Output(PlayerScript.ShowLeaderboardUi));
        byte[] cloud = null;
        var client = PlayGamesPlatform.Instance.SavedGame;
        // Reads the same save back through the Play Games saved-game client to check that the high
        // score went to the cloud copy too.
        client.OpenWithAutomaticConflictResolution("SaveData", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            (status, game) => client.ReadBinaryData(game, (s, bytes) => cloud = bytes));
        Assert.Equal(100f, JsonUtility.FromJson<SaveData>(Encoding.UTF8.GetString(cloud)).highScore);
        Restart();
        Assert.Equal("3", UiManager.instance.currencyUiList[0].text);
        Assert.Equal("100", UiManager.instance.highScoreText.text);
    }

    [Fact]
    public void At1500PointsContinueResumesAfterTheCountdownWithoutTheCrashedPair()
    {
        Launch();
        // A 1 s spawn time keeps a car coming in each lane; the other car is in the next of the
        // three lanes.
        Gm.minSpawnTime = Gm.maxSpawnTime = 1f;
        StartRun();
        var car = WaitForCar();
        var other = WaitForCar((LaneOf(car) + 1) % 3);
        Gm.score = 1500;
        var drone = SendDrone(car);
        Player.Wait(0.2f);
        Assert.True(Open("KeepPlayingOffer") && !Open("DoubleCoinsOffer"));
        Gm.debug = false;
        // Drones are let back in for the resumed run; the continue plays a rewarded video and
        // sends exactly one analytics line for it.
        string ads = Output(() => Click("Continue"));
        Assert.Contains("rewarded video", ads);
        Assert.Single(ads.Split('\n'), line => line.Contains("watch_ad rewarded_ad=continue"));
        Player.Wait(1f);
        Assert.True(Gm.GameRunning && Gm.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        // The crashed car and its drone are removed, while the car in the other lane stays after
        // the countdown.
        Assert.True(car == null && drone == null);
        Player.Wait(2.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Gm.IsPaused);
        Assert.True(other != null);
        Assert.Equal((int)UiManager.UiSection.Play, UiManager.instance.currentUI);
        Assert.True(Open("Pause"));
        // One drone chain: a drone a second.
        int drones = Gm.scoreables.Count;
        Player.Wait(2.5f);
        // Two and a half seconds of one drone chain add two scoreables.
        Assert.Equal(drones + 2, Gm.scoreables.Count);
        Assert.True(Gm.GameRunning);
    }

    [Fact]
    public void With10CoinsDoubleCoinsPaysTheRunsCoinsAgain()
    {
        Launch();
        StartRun();
        Gm.currentRun.coinsCollected = 12;
        Crash();
        Assert.True(Open("DoubleCoinsOffer") && !Open("KeepPlayingOffer"));
        Assert.Equal(12, Data.currency);
        Click("DoubleCoins");
        Player.Wait(0.5f);
        Assert.Equal(24, Data.currency);
        Assert.True(Open("LoseScreen"));
        Click("Retry");
        // Exactly 10 coins still bring the offer; doubling adds 10 more to the 10 paid, taking 24
        // to 44.
        Gm.currentRun.coinsCollected = 10;
        Crash();
        Click("DoubleCoins");
        Player.Wait(0.5f);
        Assert.Equal(44, Data.currency);
    }

    [Fact]
    public void RetryStartsANewRunHomeGoesBackAndLateRetriesShowAnInterstitial()
    {
        Launch();
        StartRun();
        Player.Press(0);
        Player.Wait(0.5f);
        // Holding lane 0 makes it the one lane that is not ready, and the run crashes while it is
        // held.
        var held = Gm.lanes.Single(l => !l.isReady);
        Crash();
        Player.Wait(1f);
        Player.Release();
        Assert.DoesNotContain("interstitial", Output(() => Click("Retry")));
        Assert.True(Gm.GameRunning);
        // The cars and the drone that the new run cleared away are off the static GameEnd event.
        var gameEnd = (System.Delegate)typeof(GameManager).GetField("GameEnd", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Assert.DoesNotContain(gameEnd.GetInvocationList(), handler => handler.Target is Object o && !o);
        Assert.Equal(0f, Gm.score);
        Assert.True(Open("PlayUI"));
        // The lane held through the crash works again in the new run.
        WaitForCar(Gm.lanes.IndexOf(held));
        Crash();
        Player.Wait(1f);
        Click("Home");
        Assert.True(Open("MainMenu") && !Open("LoseScreen"));
        // The game's debug switch is set by hand here because Play is clicked without StartRun.
        // After the long wait, the next retry shows an interstitial.
        Player.Wait(180f);
        Gm.debug = true;
        Click("Play");
        Crash();
        Player.Wait(1f);
        Assert.Contains("Ad: interstitial", Output(() => Click("Retry")));
    }

    [Fact]
    public void PauseStopsTimeAndResumeCountsDownThreeSeconds()
    {
        Launch();
        StartRun();
        var car = WaitForCar();
        Click("Pause");
        Assert.True(Open("PauseMenu") && Gm.IsPaused);
        float y = car.transform.position.y;
        Player.Wait(2f);
        Assert.Equal(y, car.transform.position.y);
        Click("Resume");
        Player.Wait(1f);
        // One second into the three-second countdown it shows 2, and time stays stopped until the
        // count ends.
        Assert.Equal("2", Gm.unpauseCounter.text);
        Assert.Equal(0f, Time.timeScale);
        Player.Wait(2.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Open("PlayUI") && !Gm.IsPaused);
        Player.Wait(0.5f);
        Assert.True(car.transform.position.y > y);
    }
}
