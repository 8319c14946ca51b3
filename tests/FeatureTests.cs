/*
 * End-to-end tests of the game's features. Each test launches through GameTest, starts a run, and
 * moves time on with Player.Wait or capped Host.Frame loops. It then checks the manager singletons
 * (Gm, Pm, EventManager, WeatherManager, UiManager) and the save data. A capped loop stops as soon
 * as the watched value changes, so a broken feature fails the next assert instead of hanging the
 * test. Store purchases are credited through UnityPurchasing.ApprovePurchase. Console lines from
 * ads, analytics and leaderboards are caught with Output.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class FeatureTests : GameTest
{
    /// <summary>
    /// Cars move up the lanes (their y grows), so a powerup placed 1.5 units above a car lies in
    /// its path and is driven into.
    /// </summary>
    static PowerupScript PickupBefore(VehicleScript car, PowerupScript.Powerup type)
    {
        return Pm.SpawnPowerup(type, car.transform.position + new Vector3(0, 1.5f, 0));
    }

    [Fact]
    public void UnlockedPowerUpsComeAndCarsPickThemUp()
    {
        Launch();
        StartRun();
        Player.Wait(7f);
        // At the start of a run only COIN1X powerups appear; other kinds come once their entries
        // are made available.
        Assert.DoesNotContain(Object.FindObjectsOfType<PowerupScript>(), p => p.powerupType != PowerupScript.Powerup.COIN1X);
        Pm.GetPowerupById(1).available = true;
        Pm.GetPowerupById(3).available = true;
        Player.Wait(7f);
        Assert.Contains(Object.FindObjectsOfType<PowerupScript>(), p => p.powerupType != PowerupScript.Powerup.COIN1X);
        // Turns Pm.isAllowed off and clears the powerups on screen, so the pickups checked below
        // are only the ones this test places.
        Pm.isAllowed = false;
        Object.FindObjectsOfType<PowerupScript>().ToList().ForEach(p => Object.Destroy(p.gameObject));

        var car = WaitForCar();
        int coins = Gm.currentRun.coinsCollected;
        PickupBefore(car, PowerupScript.Powerup.COIN1X);
        Player.Wait(1.5f);
        Assert.Equal(coins + 1, Gm.currentRun.coinsCollected);

        PickupBefore(car, PowerupScript.Powerup.SHIELD);
        Player.Wait(1.5f);
        Assert.True(Pm.shieldActive);
        // The shield takes the hit of a drone of another colour, so the run keeps going.
        SendDrone(car);
        Player.Wait(0.5f);
        Assert.True(Gm.GameRunning);

        // Takes the car highest up the screen, which scores first, so the doubled score below
        // comes from a car that scores while the multiplier is on.
        car = Gm.lanes.SelectMany(l => l.vehicleList).OrderBy(v => v.transform.position.y).Last();
        PickupBefore(car, PowerupScript.Powerup.SCOREMULTIPLIER2X);
        // Waits at most 120 frames for the pickup to change the multiplier.
        for (int i = 0; i < 120 && Gm.scoreModifier == 1; i++) Host.Frame(Player.FrameTime);
        Assert.Equal(2f, Gm.scoreModifier);
        float score = Gm.score;
        for (int i = 0; i < 900 && Gm.score == score; i++) Host.Frame(Player.FrameTime);
        // One scoring car is worth 100, so at 2x the score rises by 200.
        Assert.Equal(score + 200, Gm.score);
        Player.Wait(6f);
        Assert.Equal(1f, Gm.scoreModifier);
    }

    [Fact]
    public void RandomEventsSoundTheAlarmThenDoTheirWork()
    {
        Launch();
        StartRun();
        var em = EventManager.instance;
        var all = em.gameEvents.ToList();
        // Leaves only one kind of event, and sets the chance to 200 with the modifier on, so the
        // next scoring car sounds the alarm. The modifier is then turned off so no second event
        // starts, and the 1.9 s wait lets the alarmed event take effect.
        void Fire(EventManager.EventType type)
        {
            em.gameEvents = all.Where(e => e.type == type).ToList();
            em.eventChance = 200;
            em.eventModifier = 1;
            float score = Gm.score;
            for (int i = 0; i < 1200 && Gm.score == score; i++) Host.Frame(Player.FrameTime);
            Assert.True(em.alarmGo.activeInHierarchy);
            em.eventModifier = 0;
            Player.Wait(1.9f);
        }
        Fire(EventManager.EventType.IncreaseCarSpeed);
        var speeds = Gm.lanes.Select(l => l.carSpeed).ToList();
        // Records the lane speeds each frame until the event starts, so the compare below uses the
        // speeds from just before it.
        while (!em.carSpeedEventActive)
        {
            speeds = Gm.lanes.Select(l => l.carSpeed).ToList();
            Host.Frame(Player.FrameTime);
        }
        Assert.Equal(speeds.Select(s => s + 1), Gm.lanes.Select(l => l.carSpeed));
        Assert.True(em.carSpeedEventActive);
        // The speed event lasts about 5 s.
        Player.Wait(5.1f);
        Assert.False(em.carSpeedEventActive);
        Fire(EventManager.EventType.SetDroneSpeed);
        Player.Wait(0.2f);
        Assert.Equal(2.5f, SpawnManager.instance.modifiedSpeed);
        Assert.True(em.droneSpeedEventActive);
        Fire(EventManager.EventType.SetPowerupRate);
        Player.Wait(0.2f);
        Assert.Equal(2f, Pm.powerupIntervals);
        Fire(EventManager.EventType.DisableBoostForTime);
        Player.Wait(0.2f);
        Assert.False(Pm.isAllowed);
        Player.Wait(5.1f);
        Assert.True(Pm.isAllowed);
        // With the debug switch off, drones may spawn, so the drone event can place its drones.
        Gm.debug = false;
        int drones = Object.FindObjectsOfType<ObstacleScript>().Length;
        em.gameEvents = all.Where(e => e.type == EventManager.EventType.SpawnDrones).ToList();
        Fire(EventManager.EventType.SpawnDrones);
        Player.Wait(0.2f);
        Assert.True(Object.FindObjectsOfType<ObstacleScript>().Length >= drones + 2);
        Gm.debug = true;
        // Clears the drones so the next event's cars are not crashed.
        Object.FindObjectsOfType<ObstacleScript>().ToList().ForEach(d => Object.Destroy(d.gameObject));
        Player.Wait(3f);
        Fire(EventManager.EventType.SpawnCars);
        Player.Wait(0.2f);
        // Each lane gets a new car below y -6, lower than the band WaitForCar looks in.
        Assert.All(Gm.lanes, l => Assert.Contains(l.vehicleList, v => v.transform.position.y < -6f));
    }

    [Fact]
    public void WeatherComesWithEachRunSlowsBrakingAndChangesOncePerDuration()
    {
        Launch();
        var wm = WeatherManager.instance;
        StartRun();
        // Each run gets its own counter object, so a new object marks a new run or a change of
        // weather.
        var timer = wm.counter;
        Assert.NotNull(timer);
        Crash();
        Player.Wait(1f);
        Click("Retry");
        Assert.NotSame(timer, wm.counter);
        timer = wm.counter;
        int changes = 0;
        // Counts how often the counter object is replaced over 1500 frames; exactly one weather
        // change is expected there.
        for (int i = 0; i < 60 * 25; i++)
        {
            Host.Frame(Player.FrameTime);
            if (wm.counter != timer) { changes++; timer = wm.counter; }
        }
        Assert.Equal(1, changes);

        // Holds a car's lane and returns how far that car moves in 2 s while held, so a larger
        // value means weaker braking.
        float Braking(WeatherManager.Weather weather)
        {
            wm.currentWeather = wm.weatherSettings.First(w => w.name == weather);
            var car = WaitForCar();
            Player.Wait(1.2f);
            Player.Press(LaneOf(car));
            Player.Wait(0.3f);
            float y = car.transform.position.y;
            Player.Wait(2f);
            Player.Release();
            Player.Wait(0.1f);
            return car.transform.position.y - y;
        }
        float day = Braking(WeatherManager.Weather.DAY);
        float snow = Braking(WeatherManager.Weather.SNOW);
        // Snow must let the held car slide more than twice as far as on a clear day.
        Assert.True(snow > 2 * day, "snow " + snow + ", day " + day);
    }

    [Fact]
    public void TheShopUnlocksUpgradesAndSellsCarsAndAllOfItIsKept()
    {
        LaunchReturning();
        // Credits the store pack ahead of time; the 5-coin unlock below leaves 495, so the pack
        // gave 500.
        UnityPurchasing.ApprovePurchase("gold_pack_2");
        Click("Shop");
        Assert.Equal(3, UiManager.instance.shopContainer.transform.childCount);
        var shield = UiManager.instance.shopContainer.transform.GetChild(0);
        Assert.Equal("Unlock\n5", shield.Find("UnlockBtn").GetComponentInChildren<Text>().text);
        Click("ShopItem/UnlockBtn");
        Assert.Equal(495, Data.currency);
        Assert.Equal("Buy\n10", shield.Find("BuyBtn").GetComponentInChildren<Text>().text);
        // Six buys take 150 coins in all and leave the shield at level 5, with six meter blocks
        // lit and the next buy priced at 60.
        for (int i = 0; i < 6; i++) Click("ShopItem/BuyBtn");
        var shieldInfo = Pm.GetPowerupById(1);
        Assert.Equal(5, shieldInfo.lvl);
        Assert.Equal(495 - 150, Data.currency);
        Assert.Equal(6, shield.Find("levelMeter").GetComponent<PowerupUILevelMeter>().blockGos.Count(b => b.transform.GetChild(0).gameObject.activeSelf));
        Assert.Equal("Buy\n60", shield.Find("BuyBtn").GetComponentInChildren<Text>().text);

        // With only 10 coins the next unlock is refused: powerup 3 stays locked and the coins are
        // kept.
        Data.currency = 10;
        Click("ShopItem/UnlockBtn");
        Assert.False(Pm.GetPowerupById(3).available);
        Assert.Equal(10, Data.currency);

        // The truck costs 30, so 45 leaves 15. The purchase shows in the second currency label,
        // adds car 1 to the saved list and turns off its buy button.
        Data.currency = 45;
        Click("TruckItem/BuyBtn");
        Assert.Equal(15, Data.currency);
        Assert.Equal("15", UiManager.instance.currencyUiList[1].text);
        Assert.Contains(1, Data.carList);
        Assert.False(GameObject.Find("TruckItem").transform.Find("BuyBtn").GetComponent<Button>().interactable);

        // Currency, unlocks, levels and owned cars all survive a quit and relaunch, and the bought
        // truck then turns up in a run.
        Restart();
        Assert.Equal(15, Data.currency);
        Assert.True(Pm.GetPowerupById(1).available);
        Assert.Equal(5, Pm.GetPowerupById(1).lvl);
        StartRun();
        for (int i = 0; i < 3600 && !Gm.lanes.SelectMany(l => l.vehicleList).Any(v => v.name.StartsWith("Truck")); i++) Host.Frame(Player.FrameTime);
        Assert.Contains(Gm.lanes.SelectMany(l => l.vehicleList), v => v.name.StartsWith("Truck"));
    }

    [Fact]
    public void OptionsSwitchTheMixerResetTheTutorialAndBackReturns()
    {
        LaunchReturning();
        Click("Options");
        Assert.True(Open("OptionsMenu") && !Open("MainMenu"));
        Click("Music");
        // The Music and Effects buttons switch their mixer volumes between -80 and 0.
        Gm.masterMixer.GetFloat("MusicVol", out float music);
        Assert.Equal(-80f, music);
        Click("Music");
        Gm.masterMixer.GetFloat("MusicVol", out music);
        Assert.Equal(0f, music);
        Click("Effects");
        Gm.masterMixer.GetFloat("SoundEffectVol", out float effects);
        Assert.Equal(-80f, effects);
        Click("ResetTutorial");
        Assert.Equal(0, PlayerPrefs.GetInt("Tutorial"));
        Assert.False(TutorialManager.instance.slideTutorialDone);
        Click("Back");
        Assert.True(Open("MainMenu") && !Open("OptionsMenu"));
        // Back returns to section 1, the main menu.
        Assert.Equal(1, UiManager.instance.currentUI);
    }

    [Fact]
    public void TheLoseScreenCountsUpAndPaysACoinTierItPasses()
    {
        Launch();
        StartRun();
        for (int i = 0; i < 1200 && Gm.score == 0; i++) Host.Frame(Player.FrameTime);
        // Six cars this run put the shown progress at 6 against a target of 15.
        Gm.currentRun.totalCarsThisRun = 6;
        Crash();
        Player.Wait(2f);
        var ls = LoseScreenScript.instance;
        // Two seconds after the crash the score count-up has reached the run's 100.
        Assert.Equal("100", ls.scoreText.text);
        Player.Wait(1f);
        Assert.Equal("6/15", ls.totalCarsText.text);
        Assert.Equal(5, Data.currency);
        Assert.Equal(6, Data.totalCars);

        Click("Retry");
        Gm.currentRun.totalCarsThisRun = 2;
        Crash();
        Player.Wait(1f);
        Click("Home");
        Player.Wait(3f);
        // The run's 2 cars are added to the total of 6 even though the player leaves by Home one
        // second after the crash.
        Assert.Equal(8, Data.totalCars);
    }

    [Fact]
    public void PurchasesAreDeclinedUnlessTheStoreTakesPayment()
    {
        LaunchReturning();
        Click("Shop");
        // Without approval the store declines; each failure is printed and no coins are given.
        Assert.Contains("Purchase of gold_pack_1 failed: PaymentDeclined", Output(() => Click("Gold1")));
        Assert.Contains("Purchase of no_ads failed: PaymentDeclined", Output(() => Click("NoAds")));
        Assert.Equal(0, Data.currency);
        UnityPurchasing.ApprovePurchase("gold_pack_1");
        Assert.Equal(100, Data.currency);
        UnityPurchasing.ApprovePurchase("no_ads");
        // The no-ads purchase is written to the saved file, not only held in memory.
        Assert.True(Saved().noAds);
        Click("Back");
        // The 180 s wait is long enough for a later retry to show an interstitial, as in RunTests;
        // with no-ads bought none appears.
        Player.Wait(180f);
        StartRun();
        Crash();
        Player.Wait(1f);
        Assert.DoesNotContain("interstitial", Output(() => Click("Retry")));
    }

    [Fact]
    public void LeaderboardsOpenAndShopAndAdActionsAreSentToAnalytics()
    {
        LaunchReturning();
        Assert.Contains("Achievements: none yet", Output(() => Click("Achievements")));
        StartRun();
        Gm.score = 300;
        Crash();
        Player.Wait(1f);
        Click("Home");
        Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID: best score 300", Output(() => Click("Leaderboard")));
        UnityPurchasing.ApprovePurchase("gold_pack_1");
        // Entering the shop, unlocking and buying each send an analytics line, with the coin total
        // at the moment of entry.
        string shop = Output(() => { Click("Shop"); Click("ShopItem/UnlockBtn"); Click("ShopItem/BuyBtn"); });
        Assert.Contains("Analytics: Entered_Shop Currency=100", shop);
        Assert.Contains("Analytics: Item_Unlocked Item_Name=Shield", shop);
        Assert.Contains("Analytics: item_bought Shield=1", shop);
    }
}
