using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as a fresh launch, with a fresh save folder, and plays it through the
/// host calls that the example's commands use.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string save = Path.Combine(Path.GetTempPath(), "lane-game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", save);
        Host.Reset();
    }
    public void Dispose() { if (Directory.Exists(save)) Directory.Delete(save, true); }

    protected static GameManager Gm { get { return GameManager.instance; } }
    protected static PowerUpManager Pm { get { return PowerUpManager.instance; } }
    protected static SaveData Data { get { return PlayerScript.instance.playerData; } }

    /// <summary>Starts at the splash and waits for the main menu.</summary>
    protected static void Launch(int seed = 1)
    {
        Scenes.Launch(0, seed);
        Player.Wait(1f);
    }

    protected static void Restart()
    {
        Host.Quit();
        Launch();
    }

    /// <summary>A player who has seen the slides and done the tutorial, so the main menu shows the shop.</summary>
    protected static void LaunchReturning()
    {
        PlayerPrefs.SetInt("TutorialSlides", 1);
        PlayerPrefs.SetInt("Tutorial", 1);
        PlayerPrefs.Save();
        Launch();
    }

    protected static void Click(string name, int n = 1) { Assert.True(Player.Click(name, n), "no button " + name); }

    /// <summary>
    /// Plays from the main menu, through the slides on a fresh save. Drones come only when a test
    /// sends them, unless drones is set (the game's own debug switch keeps them away).
    /// </summary>
    protected static void StartRun(bool drones = false)
    {
        Gm.debug = !drones;
        Click("Play");
        while (Player.Click("Next")) { }
    }

    protected static VehicleScript WaitForCar(int lane = -1)
    {
        for (int i = 0; i < 900; i++)
        {
            var car = Gm.lanes.Where(l => lane < 0 || l == Gm.lanes[lane]).SelectMany(l => l.vehicleList)
                .FirstOrDefault(v => v.transform.position.y > -5.5f && v.transform.position.y < 0f);
            if (car) return car;
            Host.Frame(Player.FrameTime);
        }
        throw new Exception("no car came");
    }

    protected static int LaneOf(VehicleScript car) { return Gm.lanes.IndexOf(car.ls); }

    /// <summary>Sends a drone onto the car, of another colour unless sameColour.</summary>
    protected static ObstacleScript SendDrone(VehicleScript car, bool sameColour = false)
    {
        bool debug = Gm.debug;
        Gm.debug = false;
        var drone = Gm.spawnManager.spawnerList[1].SpawnScoreableReturn();
        Gm.debug = debug;
        Host.Frame(Player.FrameTime);
        drone.color = sameColour ? car.colorEnum
            : car.colorEnum == ObstacleScript.ColorEnum.BLUE ? ObstacleScript.ColorEnum.GREEN : ObstacleScript.ColorEnum.BLUE;
        drone.transform.position = car.transform.position;
        return drone;
    }

    protected static void Crash()
    {
        SendDrone(WaitForCar());
        Player.Wait(0.2f);
        Assert.False(Gm.GameRunning);
    }

    protected static string Output(Action play)
    {
        var console = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { play(); }
        finally { Console.SetOut(console); }
        return text.ToString();
    }

    protected static bool Open(string name) { return GameObject.Find(name) != null; }

    protected static SaveData Saved()
    {
        var prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        return JsonUtility.FromJson<SaveData>(prefs["SaveData"]);
    }
}
