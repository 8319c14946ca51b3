// The host's input, as the example's commands and the tests give it: frames at 60 a second, taps
// and holds on the lanes, keys, and button clicks as the UI event system delivers them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public const float FrameTime = 1f / 60f;

    public static void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--) Host.Frame(FrameTime);
    }

    static string Path(Transform t)
    {
        string name = t.gameObject.name.Replace("(Clone)", "");
        return t.parent == null ? name : Path(t.parent) + "/" + name;
    }

    /// <summary>
    /// Clicks the n-th active button named name, or whose path ends in name: the pointer goes down
    /// (on no lane) for a frame, and its release invokes the button if it is interactable.
    /// </summary>
    public static bool Click(string name, int n = 1)
    {
        var button = Object.FindObjectsOfType<Button>()
            .Where(b => b.isActiveAndEnabled && (b.gameObject.name == name || Path(b.transform).EndsWith("/" + name)))
            .Skip(n - 1).FirstOrDefault();
        if (button == null) return false;
        Host.Press(Vector2.zero);
        Host.Frame(FrameTime);
        Host.Release();
        if (button.interactable) button.onClick.Invoke();
        Host.Frame(FrameTime);
        return true;
    }

    /// <summary>Lanes are counted 0, 1, 2 from the left.</summary>
    public static void Press(int lane)
    {
        var lanes = GameManager.instance.lanes.OrderBy(l => l.transform.position.x).ToList();
        Host.Press(Camera.main.WorldToScreenPoint(new Vector3(lanes[lane].transform.position.x, -2f, 0)));
    }

    public static void Release() { Host.Release(); }

    public static void Tap(int lane)
    {
        Press(lane);
        Host.Frame(FrameTime);
        Release();
        Host.Frame(FrameTime);
    }

    public static void DoubleTap(int lane)
    {
        Tap(lane);
        Wait(0.1f);
        Tap(lane);
    }

    public static void Key(KeyCode key, float seconds)
    {
        Host.HoldKey(key, true);
        Wait(seconds);
        Host.HoldKey(key, false);
    }
}
