/*
 * Serializable per-run counters for cars, coins and score, each starting at zero.
 */
using UnityEngine;
[System.Serializable]
public class RunReport {
    public int totalCarsThisRun = 0;
    public int coinsCollected = 0;
    public float score = 0;
}
