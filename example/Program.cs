// The start: plays the game from typed commands, one per line (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The seed defaults to 1 and is taken only when `--seed N` are the first two arguments; those two
// are removed, so `rest` holds only the remaining flags.
int seed = 1;
var rest = args.ToList();
if (rest.Count >= 2 && rest[0] == "--seed")
{
    seed = int.Parse(rest[1]);
    rest.RemoveRange(0, 2);
}
// Any remaining argument equal to "wheel" launches scene 2, which Scenes.Launch registers as the
// wheel scene; otherwise scene 0, the splash.
Scenes.Launch(rest.Contains("wheel") ? 2 : 0, seed);

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    // Blank lines and lines starting with '#' are skipped before the echo, so they do not appear
    // in the output.
    if (line.Length == 0 || line.StartsWith("#")) continue;
    Console.WriteLine("> " + line);
    // Empty entries are dropped, so repeated spaces between words are harmless; after the length
    // check p always has at least one word.
    var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Any exception thrown by a command is printed with its line and the loop goes on to the next
    // command. This covers a missing argument (index out of range), a bad number or an unknown key
    // name.
    try
    {
        if (!Run(p)) Console.WriteLine("error: unknown command or no such target: " + line);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + line + ": " + e.Message);
    }
}
Host.Quit();

// Invariant culture makes "0.5" parse with a dot whatever the machine's locale is.
static float Seconds(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

// Returns false for an unknown first word, and passes on Click's false when no matching button is
// found; the caller reports both cases the same way.
static bool Run(string[] p)
{
    switch (p[0])
    {
        case "wait": Player.Wait(Seconds(p[1])); return true;
        // An optional third word picks the n-th matching button, counting from 1. For example,
        // "click Back 2" skips the first match.
        case "click": return Player.Click(p[1], p.Length > 2 ? int.Parse(p[2]) : 1);
        case "press": Player.Press(int.Parse(p[1])); return true;
        case "release": Player.Release(); return true;
        case "tap": Player.Tap(int.Parse(p[1])); return true;
        case "doubletap": Player.DoubleTap(int.Parse(p[1])); return true;
        // The key name must be a KeyCode member name. For example, "key Space 0.5" holds Space for
        // 30 frames, since Player.Wait runs round(0.5 × 60) frames.
        case "key": Player.Key(Enum.Parse<KeyCode>(p[1]), Seconds(p[2])); return true;
        case "show": Show(); return true;
    }
    return false;
}

static void Show()
{
    // The wheel scene is checked first; when its controller exists, only the wheel's state is
    // printed.
    var wheel = UnityEngine.Object.FindObjectOfType<ExampleWheelController>();
    if (wheel)
    {
        Console.WriteLine("wheel: angular velocity " + wheel.GetComponent<Rigidbody>().angularVelocity
            + ", _MotionAmount " + wheel.motionVectorRenderer.material.GetFloat("_MotionAmount").ToString("F3"));
        return;
    }
    var gm = GameManager.instance;
    // Without a GameManager singleton, the game scene is not loaded, so the splash is reported.
    if (!gm) { Console.WriteLine("splash"); return; }
    var tm = TutorialManager.instance;
    Console.WriteLine("screen: " + (UiManager.UiSection)UiManager.instance.currentUI + (Time.timeScale == 0 ? " (time stopped)" : ""));
    Console.WriteLine("buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name + (b.interactable ? "" : " (disabled)"))));
    // Texts whose parent is a button are skipped, because button captions already appear on the
    // buttons line.
    foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
        if (!t.transform.parent.GetComponent<Button>()) Console.WriteLine("  " + t.transform.parent.name + "/" + t.name + ": " + t.text);
    var overlays = tm.overlays.Concat(tm.tutorialSlides).Append(tm.worldOverlay).Append(tm.shopShieldOverlay).Append(tm.ls.tutOverlay);
    Console.WriteLine("tutorial: " + string.Join(", ", overlays.Where(o => o.activeInHierarchy).Select(o => o.name)));
    // Lanes are sorted by x exactly as in Player.Press, so the printed lane numbers match the
    // numbers taken by press, tap and doubletap.
    var lanes = gm.lanes.OrderBy(l => l.transform.position.x).ToList();
    for (int i = 0; i < lanes.Count; i++)
        Console.WriteLine("lane " + i + (lanes[i].boostReady ? "" : " (boost recharging)") + ": " + string.Join("; ", lanes[i].vehicleList.Select(v =>
            v.name.Replace("(Clone)", "") + " y " + v.transform.position.y.ToString("F1") + " speed " + v.speed.ToString("F1") + " " + v.colorEnum + (v.isMoving ? " moving" : " stopped"))));
    foreach (var d in UnityEngine.Object.FindObjectsOfType<ObstacleScript>())
        Console.WriteLine("drone x " + d.transform.position.x.ToString("F1") + " y " + d.transform.position.y.ToString("F1") + " " + d.color);
    foreach (var p in UnityEngine.Object.FindObjectsOfType<PowerupScript>())
        Console.WriteLine("power-up " + p.powerupType + " x " + p.transform.position.x.ToString("F1") + " y " + p.transform.position.y.ToString("F1"));
    Console.WriteLine("weather: " + WeatherManager.instance.currentWeather.name
        + (PowerUpManager.instance.shieldActive ? ", shield on" : "") + (gm.scoreMultiplierActive ? ", score x2 on" : "")
        + (EventManager.instance.alarmGo.activeInHierarchy ? ", event alarm!" : ""));
}
