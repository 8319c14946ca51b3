/*
 * Drives the tutorial with clicks, taps and waits, and checks which overlays appear and the order
 * of TutorialManager.currentTut values. Until records each step it sees while waiting. The steps
 * list is static and shared by both tests, so each test clears it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Holds a step only when it differs from the last entry, so a value can repeat only if another
    /// step came between.
    /// </summary>
    static readonly List<int> steps = new List<int>();

    /// <summary>
    /// Checks done once per frame for up to seconds * 60 + 1 frames (1801 for 30 s), recording the
    /// step before each check and failing with the current step on timeout.
    /// </summary>
    static void Until(Func<bool> done, float seconds = 30f)
    {
        for (int i = 0; i <= seconds * 60; i++)
        {
            int step = TutorialManager.instance.currentTut;
            if (steps.Count == 0 || steps[steps.Count - 1] != step) steps.Add(step);
            if (done()) return;
            Host.Frame(Player.FrameTime);
        }
        Assert.Fail("stuck at step " + TutorialManager.instance.currentTut);
    }

    static bool Shown(int overlay) { return TutorialManager.instance.overlays[overlay].activeSelf; }

    [Fact]
    public void TheTutorialRunsFromHoldingALaneToAPurchaseInTheShop()
    {
        steps.Clear();
        Launch();
        var tm = TutorialManager.instance;
        Click("Tutorial");
        Until(() => Shown(0));
        Player.Press(1);
        Until(() => tm.currentTut == 8);
        // Waits until the first vehicle in lane 1 has stopped, then keeps holding for 1.5 s before
        // releasing.
        Until(() => Gm.lanes[1].vehicleList.Count > 0 && !Gm.lanes[1].vehicleList[0].isMoving);
        Player.Wait(1.5f);
        Player.Release();
        Until(() => Shown(1));
        Until(() => Shown(2));
        Player.DoubleTap(2);
        Until(() => Shown(3));
        Player.Tap(0);
        Until(() => Shown(4));
        Assert.True(tm.partOneDone);
        Player.Tap(0);
        Until(() => Gm.currentRun.coinsCollected == 10);
        Until(() => Shown(5));
        Player.Tap(0);
        // Clicks Next until the click reports false.
        while (Player.Click("Next")) { }
        Assert.True(Gm.GameRunning);
        Gm.debug = true;
        UnityPurchasing.ApprovePurchase("gold_pack_1");
        Crash();
        Until(() => Shown(6));
        Assert.True(tm.ls.tutOverlay.activeInHierarchy);
        Click("TutorialShop");
        Until(() => tm.shopShieldOverlay.activeInHierarchy);
        Assert.False(tm.isDone);
        Click("ShopItem/UnlockBtn");
        Until(() => tm.isDone);
        // Step 8 is recorded between two 0s, before the numbered steps 1 to 7 follow in order.
        Assert.Equal(new[] { 0, 8, 0, 1, 2, 3, 4, 5, 6, 7 }, steps);
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
        Click("Back");
        Click("Home");
        Assert.True(Open("Shop"));
    }

    [Fact]
    public void ANormalRunStartsNoTutorialStep()
    {
        steps.Clear();
        Launch();
        StartRun(drones: true);
        // A normal run may last longer, so the wait for the game to stop is extended to 120 s.
        Until(() => !Gm.GameRunning, 120f);
        Until(() => Open("LoseScreen"));
        Player.Wait(2f);
        Assert.Equal(new[] { 0 }, steps);
        Assert.DoesNotContain(TutorialManager.instance.overlays, o => o.activeSelf);
    }
}
