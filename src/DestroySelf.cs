using UnityEngine;

/// <summary>
/// destroyMe with a delay set by the caller.
/// </summary>
public class DestroySelf : destroyMe
{
    public void DestroySelfDelay(float seconds)
    {
        deathtimer = seconds;
    }
}
