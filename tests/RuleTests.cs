/*
 * Tests of the game's rules: the order of crash offers and the event roll arithmetic. Also covered
 * are stacked score bonuses, which drone colours crash a car, the coin reward tiers, and the
 * music, drone sound and shield timers. Each test drives a run through the GameTest helpers, often
 * setting manager fields such as score, coins or event chance directly. It then checks the exact
 * numbers that result.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void CrashOffersContinueFirstThenDoubleCoinsThenTheReport()
    {
        Launch();
        StartRun();
        // A score of 1500 makes the first crash offer a continue, and 12 coins make the second
        // offer doubled coins.
        Gm.score = 1500;
        Gm.currentRun.coinsCollected = 12;
        Crash();
        Assert.True(Open("KeepPlayingOffer") && !Open("DoubleCoinsOffer"));
        Click("Continue");
        // Three seconds of countdown pass before the continued run resumes.
        Player.Wait(3.2f);
        Crash();
        Assert.True(Open("DoubleCoinsOffer") && !Open("KeepPlayingOffer"));
        Click("NoThanks");
        Assert.True(Open("LoseScreen"));
        Click("Retry");
        Crash();
        // After the one continue and one double-coins offer, a new run's crash offers nothing; the
        // lose screen comes shortly after.
        Assert.False(Open("DoubleCoinsOffer") || Open("KeepPlayingOffer") || Open("LoseScreen"));
        Player.Wait(0.5f);
        Assert.True(Open("LoseScreen"));
    }

    [Fact]
    public void TheEventRollGrowsWithEachCarAndEachEventLowersIt()
    {
        Launch();
        StartRun();
        var em = EventManager.instance;
        // With the modifier off, no event fires, but each scoring car still adds 1 to the chance:
        // three cars give 3.
        em.eventModifier = 0;
        for (int i = 0; i < 2400 && Gm.score < 300; i++) Host.Frame(Player.FrameTime);
        Assert.Equal(3f, em.eventChance);
        Assert.False(em.alarmGo.activeSelf);
        em.eventModifier = 1;
        em.eventChance = 200;
        em.gameEvents = em.gameEvents.Where(e => e.type == EventManager.EventType.SetPowerupRate).ToList();
        for (int i = 0; i < 2400 && Gm.score < 400; i++) Host.Frame(Player.FrameTime);
        // The only event left is SetPowerupRate; it sets the event mod to 1.5 and sounds the
        // alarm.
        Assert.Equal(1.5f, Gm.currentEventMod);
        Assert.True(em.alarmGo.activeSelf);
        em.eventModifier = 0;
        Player.Wait(2.1f);
        // Starting from 200, one scoring car and the event that fired leave the chance at 196.
        Assert.Equal(196f, em.eventChance);
        em.gameEvents[0].chanceReduction = 500;
        em.eventModifier = 1;
        for (int i = 0; i < 2400 && Gm.score < 500; i++) Host.Frame(Player.FrameTime);
        em.eventModifier = 0;
        Crash();
        Player.Wait(2.1f);
        // 197 is 196 plus one for the fifth car, so the 500 set on the event is not taken off
        // here.
        Assert.Equal(197f, em.eventChance);
    }

    [Fact]
    public void ScoreBonusesStackAndEachRemovesOnlyItsOwn()
    {
        Launch();
        StartRun();
        // Each call adds its amount for its duration: 1 + 1 + 0.5 gives 2.5. After 2.1 s the 2 s
        // bonus ends, leaving 1.5, and after 4.1 s the 4 s bonus ends too, leaving 1.
        Gm.ModifyScoreMultiplier(2f, 1f);
        Gm.ModifyScoreMultiplier(4f, 0.5f);
        Assert.Equal(2.5f, Gm.scoreModifier);
        Player.Wait(2.1f);
        Assert.Equal(1.5f, Gm.scoreModifier);
        Player.Wait(2f);
        Assert.Equal(1f, Gm.scoreModifier);
        // A multiplier that a run ends with is gone from the next run and takes nothing off it.
        var car = WaitForCar();
        Pm.ActivateScoreMultiplier();
        SendDrone(car);
        Player.Wait(1f);
        Click("Retry");
        Assert.False(Gm.scoreMultiplierActive || Pm.scoreMultiplierActive);
        Assert.Equal(0f, Pm.carAlpha);
        Pm.ActivateScoreMultiplier();
        Player.Wait(4.5f);
        // Four and a half seconds into the new run the fresh multiplier still holds at 2, so the
        // timer from the ended run took nothing off it.
        Assert.Equal(2f, Gm.scoreModifier);
        Assert.True(Gm.scoreMultiplierActive);
    }

    [Fact]
    public void OnlyADroneOfAnotherColourCrashesACar()
    {
        Launch();
        StartRun();
        var car = WaitForCar();
        // A drone of the car's own colour passes over it without ending the run.
        SendDrone(car, sameColour: true);
        Player.Wait(0.5f);
        Assert.True(Gm.GameRunning);
        SendDrone(car);
        Player.Wait(0.2f);
        Assert.False(Gm.GameRunning);
    }

    [Fact]
    public void RewardTiersPayCoinsAndMilestonesOnlyAdvance()
    {
        Launch();
        // From 3, a run of 13 cars brings the total to 16. That pays 5 coins, shows the next
        // target 30, and shows the next reward as X10.
        Data.totalCars = 3;
        StartRun();
        Gm.currentRun.totalCarsThisRun = 13;
        Crash();
        Player.Wait(3.5f);
        Assert.Equal(5, Data.currency);
        Assert.Equal("16/30", LoseScreenScript.instance.totalCarsText.text);
        Assert.Equal("X10", LoseScreenScript.instance.rewardAmountText.text);
        Assert.Equal(16, Data.totalCars);

        void Run(int cars)
        {
            Click("Retry");
            Gm.currentRun.totalCarsThisRun = cars;
            Crash();
            Player.Wait(3.5f);
        }
        // A total on a tier's target is still in that tier: the next run pays it, and only it.
        Run(14);
        Assert.Equal(30, Data.totalCars);
        Assert.Equal(5, Data.currency);
        Run(2);
        Assert.Equal(15, Data.currency);
        Assert.Equal("32/60", LoseScreenScript.instance.totalCarsText.text);
        // Past the last tier's target the count runs on in that tier, and pays nothing again.
        Data.totalCars = 100001;
        // The count goes past 100000 and the tier stays, so no further coins are paid.
        Run(5);
        Assert.Equal(15, Data.currency);
        Assert.Equal("100006/100000", LoseScreenScript.instance.totalCarsText.text);
        Assert.Equal(100006, Data.totalCars);
    }

    [Fact]
    public void MusicDroneSoundsBothDronesAndShieldTimersWork()
    {
        Launch();
        var music = Gm.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop && music.clip == Gm.backgroundMusic);
        StartRun(drones: true);
        var drone = Object.FindObjectOfType<ObstacleScript>();
        var sound = drone.GetComponent<AudioSource>();
        Assert.False(sound.isPlaying);
        // Waits up to 600 frames for the drone's sound to start, while the drone still exists; it
        // sounds only near the middle, within 3 units of x = 0.
        for (int i = 0; i < 600 && !sound.isPlaying && drone; i++) Host.Frame(Player.FrameTime);
        Assert.True(sound.isPlaying);
        Assert.True(System.Math.Abs(drone.transform.position.x) < 3f);

        Gm.debug = false;
        // Forty spawns taken in turn from the first two spawners give both drone kinds.
        var names = Enumerable.Range(0, 40).Select(i => Gm.spawnManager.spawnerList[i % 2].SpawnScoreableReturn().name).Distinct();
        Assert.Equal(new[] { "BigDrone(Clone)", "Drone(Clone)" }, names.OrderBy(n => n));

        Pm.CarShielding(true);
        Player.Wait(2.5f);
        Assert.InRange(Pm.carAlpha, 0.45f, 0.55f);
        // A second shielding call restarts the time: the shield is still on 4.9 s after it, well
        // past 5 s from the first call, and is off just after 5 s.
        Pm.CarShielding(true);
        Player.Wait(4.9f);
        Assert.True(Pm.shieldActive);
        Player.Wait(0.2f);
        Assert.False(Pm.shieldActive);
        Assert.Equal(0f, Pm.carAlpha);
    }
}
