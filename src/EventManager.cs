/*
 * Holds the list of random run events, the alarm, and the flags of events that last for a time.
 * GetRandEvent picks uniformly from the list. PlayAlarmSound uses the AudioSource that Start
 * fetches, so it needs Start to have run first. Each toggle method sets its flag, and when turning
 * it on, starts a coroutine that clears the flag after the duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The random events of a run. GameManager rolls the chance, sounds the alarm and fires one of
/// the events that the scene lists here.
/// </summary>
public class EventManager : MonoBehaviour
{
    public static EventManager instance;

    public enum EventType { SpawnCars, SpawnDrones, IncreaseCarSpeed, SetDroneSpeed, SetPowerupRate, DisableBoostForTime }

    [System.Serializable]
    public class GameEvent
    {
        public EventType type;
        public float amount;
        public float duration;
        public float chanceReduction;
    }

    public float eventChance;
    public float eventModifier = 1f;
    public float eventValue;
    public float TotalChance;
    public List<GameEvent> gameEvents;

    public GameObject alarmGo;
    public AudioClip alarmClip;

    public bool carSpeedEventActive;
    public bool droneSpeedEventActive;

    private AudioSource aud;
    private IEnumerator carSpeedTimer;
    private IEnumerator droneSpeedTimer;

    void Awake()
    {
        if (instance == null) instance = this;
        else
        {
            Debug.Log("Found another Event Manager, destroying the one on : " + gameObject.name);
            Destroy(this);
        }
    }

    void Start()
    {
        aud = GetComponent<AudioSource>();
    }

    public GameEvent GetRandEvent()
    {
        // Random.Range with int bounds excludes the maximum, so each listed event has an equal
        // chance. An empty list throws.
        return gameEvents[Random.Range(0, gameEvents.Count)];
    }

    public void PlayAlarmSound()
    {
        aud.clip = alarmClip;
        aud.Play();
    }

    /// <summary>
    /// Shows the alarm for the 2 s warning that GameManager waits before the event fires.
    /// </summary>
    public void ActivateEventAlarm()
    {
        StartCoroutine(AlarmRoutine());
    }

    IEnumerator AlarmRoutine()
    {
        alarmGo.SetActive(true);
        // The alarm object is shown for 2 seconds, then hidden.
        yield return new WaitForSeconds(2f);
        alarmGo.SetActive(false);
    }

    public void ToggleCarSpeedEvent(bool state, float duration)
    {
        carSpeedEventActive = state;
        // Stopping the previous timer first means a repeated toggle restarts the duration. Without
        // this, an older timer could clear the flag early.
        if (carSpeedTimer != null) StopCoroutine(carSpeedTimer);
        if (state)
        {
            carSpeedTimer = CarSpeedTimer(duration);
            StartCoroutine(carSpeedTimer);
        }
    }

    public void ToggleDroneSpeedEvent(bool state, float duration)
    {
        droneSpeedEventActive = state;
        if (droneSpeedTimer != null) StopCoroutine(droneSpeedTimer);
        if (state)
        {
            droneSpeedTimer = DroneSpeedTimer(duration);
            StartCoroutine(droneSpeedTimer);
        }
    }

    IEnumerator CarSpeedTimer(float duration)
    {
        yield return new WaitForSeconds(duration);
        carSpeedEventActive = false;
    }

    IEnumerator DroneSpeedTimer(float duration)
    {
        yield return new WaitForSeconds(duration);
        droneSpeedEventActive = false;
    }
}
