/*
 * Runs each play session: starting and resetting a run, spawning cars on a fixed interval,
 * scoring, random timed events, and the crash flow that offers a continue or coin doubling before
 * the run report. GameRunning gates spawning and scoring, while score, scoreModifier, currentRun
 * and IsPaused are shared with UI, ad and powerup code through the static instance. A run goes
 * from StartGame to CollisionDetected, then either KeepPlaying, which resumes after a three-second
 * countdown, or ShowRunReport, which raises the static GameEnd. RunEnd then saves data and can
 * start the next run. Pauses freeze Time.timeScale and count down on real time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; a duplicate destroys only its own component.
    /// </summary>
    public static GameManager instance;

    public bool debug;

    public float carSpawnInterval;

    public float timeToMaxSpeed;
    public AudioMixer masterMixer;
    
    public bool canDoubleCoins;
    public float score;
    
    public Text scoreUI;
    public bool GameRunning;
    public Button startBtn;
    public GameObject loseScreen;
    public List<LaneScript> lanes;
    public SpawnManager spawnManager;
    
    [HideInInspector]
    public List<GameObject> scoreables;
    
    public AudioClip backgroundMusic;
    
    [SerializeField]
    private GameObject resumeBtnGo;
    
    public GameObject unPauseOverlay;
    
    public Text unpauseCounter;

    public bool IsPaused;

    public GameObject collisionExplosionGo;
    
    public AudioClip explosionSound;
    
    public bool scoreMultiplierActive;

    [SerializeField]
    private float shakeAmount, shakeDuration, decreaseFactor;
    
    [SerializeField]
    private Animator highScoreAnim;
    
    [SerializeField]
    private GameObject keepPlayingGo;
    
    [SerializeField]
    private GameObject DoubleCoinsGo;


    #region Game-Settings  

    [Header("Settings")]

    public float minObsSpeed = 1f;

    [HideInInspector]
    public float currentSpeed = 1f;

    public float maxObsSpeed = 4f;

    public float maxDiffScore = 10000f;

    public float minSpawnTime = 2f;

    public float maxSpawnTime = 4f;

    public float minCarSpeed = 1f;

    public float maxCarSpeed = 4f;

    public float boostRechargeTime = 3f;

    #endregion
    #region DoubleTapSettings

    [Header("Double Tap Settings")]

    public float tapDelay = 0.3f;

    public float doubleTapDurations = 1f;

    public float doubletapMultiplier = 2f;
    #endregion

    #region Settings

    [Space(20)]

    public bool musicOn = true;

    public bool soundFxOn = true;

    public bool canContiniue = true;

    public bool useColors = true;

    public float scoreModifier = 1f;

    /// <summary>
    /// Counts runs started through the normal path of StartGame; logged when the application quits.
    /// </summary>
    [HideInInspector]
    private int runNum;

    [HideInInspector]
    public float timeSinceRunStart;

    [HideInInspector]
    public float currentEventMod = 1f;

    #endregion


    private float lastSpawnTime;

    private GameObject crashedDrone;

    private GameObject crashedCar;

    public RunReport currentRun;

    private EventManager em;

    private IEnumerator pauseRoutine;

    /// <summary>
    /// Holds the latest event coroutine so GMGameEnd can stop it when the run ends.
    /// </summary>
    private IEnumerator eventRoutine;

    private TutorialManager tm;

    /// <summary>
    /// Coins of the current run already paid to the player, so a crash after a continue pays only
    /// the new ones.
    /// </summary>
    private int alreadyAwardedCoins;

    private Transform camTransform;

    /// <summary>
    /// Camera position read in Start; every shake ends by putting the camera back here.
    /// </summary>
    private Vector3 originalCamPos;

    private float eventMod;

    public delegate void GameEvent();

    /// <summary>
    /// GameStart is raised by StartGame and KeepPlaying, GameEnd by ShowRunReport.
    /// </summary>
    public static event GameEvent GameStart, GameEnd, GamePaused, GameResumed;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found Another Game Manager !! Destroying this one on : "+ this.gameObject.name);
            Destroy(this);
        }
    }
    void Start()
    {
        tm = TutorialManager.instance;
        spawnManager = GameObject.FindObjectOfType<SpawnManager>();
        em = EventManager.instance;
        PlayMusic();
        camTransform = Camera.main.transform;
        originalCamPos = camTransform.position;
        // From here on GameEnd has at least this handler, which ShowRunReport's direct GameEnd()
        // call relies on.
        GameEnd += GMGameEnd;
    }

    /// <summary>
    /// The game events are static and outlive this component, so its handler is taken off.
    /// </summary>
    private void OnDestroy()
    {
        GameEnd -= GMGameEnd;
    }

    private void Update()
    {
        if (GameRunning)
        {
            // Run time advances only while GameRunning, so it stops on crash screens; pauses stop
            // it through a zero deltaTime.
            timeSinceRunStart += Time.deltaTime; 
            SpawnCars();
        }
    }

    private void GMGameEnd()
    {
        if (eventRoutine != null)
        {
            StopCoroutine(eventRoutine);
        }
    }

    private void SpawnCars()
    {
        // lastSpawnTime moves by exactly one interval instead of jumping to now, keeping spawns on
        // a fixed grid: an interval of 2 s gives spawns at 2, 4 and 6 s, and after a long frame
        // the missed cars come one per frame.
        if (timeSinceRunStart >= lastSpawnTime + carSpawnInterval)
        {
            lastSpawnTime += carSpawnInterval;
            lanes[UnityEngine.Random.Range(0, lanes.Count)].SpawnCar();
        }
    }

    public void AddScore(float amount, float length = 1f, float speed = 1f, float carMultiplier = 1f)
    {
        // Zero multipliers fall back to 1; the check on scoreModifier writes the field, so a zero
        // modifier stays at 1 afterwards.
        carMultiplier = (carMultiplier == 0f) ? 1f : carMultiplier;
        scoreModifier = (scoreModifier == 0f) ? 1f : scoreModifier ;           
        float weatherMod = (WeatherManager.instance.currentWeather.scoreModifier == 0) ? 1f : WeatherManager.instance.currentWeather.scoreModifier;

        if (GameRunning)
        {
            // Each call adds 100 times scoreModifier, e.g. 250 with a modifier of 2.5, and only
            // while a run is going.
            score += 100f * scoreModifier;
            if (scoreUI)
            {
                scoreUI.text = score.ToString("F0");
            }
        }
        // The event roll happens on every call, including calls made while no run is going.
        EventLogic();
    }

    private void EventLogic()
    {
        em.eventChance++;
        // The int arguments pick the int overload, so the roll is a whole number from 0 to 99.
        float ranFloat = UnityEngine.Random.Range(0, 100);

        em.TotalChance = em.eventChance * em.eventModifier * currentEventMod;

        // The product acts as a percentage: eventChance 10, eventModifier 2 and currentEventMod 1
        // give 20, which beats the rolls 0 to 19, so 20 in 100; at 100 or more every roll fires.
        if ((em.eventChance * em.eventModifier * currentEventMod) > ranFloat)
        {
            // Each fired event raises currentEventMod by eventValue, so events grow likelier
            // through the run until StartGame resets it to 1.
            currentEventMod += em.eventValue;
            em.TotalChance = em.eventChance * em.eventModifier * currentEventMod;
            eventRoutine = FireEventRoutine();
            StartCoroutine(eventRoutine);
        }
    }

    public IEnumerator FireEventRoutine()
    {
        em.PlayAlarmSound();
        em.ActivateEventAlarm();

        // The event follows two seconds after the alarm; if the run ended in that time, no event
        // fires.
        yield return new WaitForSeconds(2f);

        if (GameRunning)
            FireGameEvent(em.GetRandEvent());
    }

    private void FireGameEvent(EventManager.GameEvent _gameEvent)
    {
        switch (_gameEvent.type)
        {
            case EventManager.EventType.SpawnCars:
                List<int> usedLanes = new List<int>();
                // At most three cars, one per lane, drawn from lanes 0 to 2 without repeats; the
                // retry loop always ends because the count never exceeds the three lanes.
                _gameEvent.amount = (_gameEvent.amount > 3) ? 3 : _gameEvent.amount;
                for (int i = 0; i < _gameEvent.amount; i++)
                {
                    int ranNum = UnityEngine.Random.Range(0, 3);

                    while (usedLanes.Contains(ranNum))
                    {
                        ranNum = UnityEngine.Random.Range(0, 3);
                    }

                    usedLanes.Add(ranNum);
                    lanes[ranNum].SpawnCar();
                }
                break;
            case EventManager.EventType.SpawnDrones:

                for (int i = 0; i < _gameEvent.amount; i++)
                {
                    spawnManager.SpawnDrone();
                }
                break;
            case EventManager.EventType.IncreaseCarSpeed:
                for (int i = 0; i < lanes.Count; i++)
                {
                    lanes[i].AddLaneSpeed(_gameEvent.amount, _gameEvent.duration);
                }
                EventManager.instance.ToggleCarSpeedEvent(true, _gameEvent.duration);
                break;
            case EventManager.EventType.SetDroneSpeed:
                SpawnManager.instance.modifiedSpeed = _gameEvent.amount;
                em.ToggleDroneSpeedEvent(true, _gameEvent.duration);
                break;
            case EventManager.EventType.SetPowerupRate:
                PowerUpManager.instance.SetPowerupInterval( _gameEvent.amount, _gameEvent.duration);
                break;
            case EventManager.EventType.DisableBoostForTime:
                PowerUpManager.instance.BlockPowerups(_gameEvent.duration);
                break;
            default:
                break;
        }
        // Every event type, unknown ones included, lowers eventChance by its chanceReduction,
        // floored at 0: 5 minus 8 gives 0.
        em.eventChance -= _gameEvent.chanceReduction;
        em.eventChance = (em.eventChance < 0) ? 0 : em.eventChance;
    }

    public void ModifyScoreMultiplier(float time, float amount)
    {
        StartCoroutine(ModifyScoreForTime(time, amount));
    }

    /// <summary>
    /// The bonus is additive and overlapping calls stack, e.g. 1 + 1 + 0.5 = 2.5. Each call removes
    /// only its own amount when its time ends, and only in the run that it was given in: a new run
    /// starts from a modifier of 1.
    /// </summary>
    private IEnumerator ModifyScoreForTime(float time, float amount)
    {
        RunReport run = currentRun;
        scoreMultiplierActive = true;
        scoreModifier += amount;
        yield return new WaitForSeconds(time);
        if (run == currentRun)
        {
            scoreModifier -= amount;
            // The flag clears only when the modifier is back to exactly 1, so it stays set while
            // any other bonus is still running.
            scoreMultiplierActive = scoreModifier != 1f;
        }
    }

    public void CameraShake()
    {
        StartCoroutine(CameraShakeRoutine());
    }

    public IEnumerator CameraShakeRoutine()
    {
        float elapsed = 0.0f;

        // Shakes for shakeDuration seconds of scaled time, moving the camera each frame to a
        // random point within shakeAmount of its rest position.
        while (elapsed < shakeDuration)
        {

            camTransform.localPosition = originalCamPos + UnityEngine.Random.insideUnitSphere * shakeAmount;

            yield return null;

            elapsed += Time.deltaTime;
        }


        camTransform.localPosition = originalCamPos;

    }

    public void StartGame()
    {
        if (tm == null)
        {
            tm = TutorialManager.instance;
        }

        // Until the slide tutorial is done, the else branch shows the slides and calls StartGame
        // again, which takes this branch once slideTutorialDone is true.
        if (tm.slideTutorialDone)
        {
            runNum++;

            PowerUpManager.instance.isAllowed = true;
            currentEventMod = 1f;
            // Resetting currentEventMod and the shown total makes each run begin at the base event
            // chance.
            em.TotalChance = em.eventChance * em.eventModifier * currentEventMod;
            AdmobService.instance.GetRewardAd();
            alreadyAwardedCoins = 0;
            tm.worldOverlay.SetActive(false);
            scoreModifier = 1f;
            scoreMultiplierActive = false;
            canContiniue = true;
            canDoubleCoins = true;
            tm.inputAllowed = true;
            Debug.Log("Normal Game Started");
            scoreModifier = 1f;
            currentRun = new RunReport();
            // GameRunning stays false while ClearGame destroys the old vehicles and the counters
            // reset, and turns true only after the UI is refreshed.
            GameRunning = false;
            ClearGame();
            lastSpawnTime = 0f;
            timeSinceRunStart = 0f;
            score = 0f;
            scoreUI.text = "0";
            canContiniue = true;
            UiManager.instance.UpdateAllUi();
            GameRunning = true;
            PowerUpManager.instance.StartSpawner();
            startBtn.gameObject.SetActive(false);
            for (int i = 0; i < lanes.Count; i++)
            {
                lanes[i].GameStart();
            }
            loseScreen.SetActive(false);
            if (GameStart != null)
                GameStart();
        }
        else
        {
            Debug.Log("Tutorial Started");
            tm.ShowTutorialSlides();
            StartGame();
        }
    }

    public void DoubleCoins()
    {
        keepPlayingGo.SetActive(false);
        DoubleCoinsGo.SetActive(false);
        // The coins were already paid at the crash, so adding coinsCollected again doubles them:
        // 12 collected become 24 in total.
        PlayerScript.instance.playerData.currency += currentRun.coinsCollected;
        canDoubleCoins = false;
        ShowRunReport();
    }

    public void StartTutorial()
    {
        scoreModifier = 1f;
        scoreMultiplierActive = false;
        currentRun = new RunReport();
        GameRunning = false;
        ClearGame();
        lastSpawnTime = 0f;
        timeSinceRunStart = 0f;
        score = 0f;
        scoreUI.text = "0";
        canContiniue = true;
        UiManager.instance.UpdateAllUi();
       
        GameRunning = true;
        startBtn.gameObject.SetActive(false);
        loseScreen.SetActive(false);
        tm.inputAllowed = false;
        
        // Builds a fixed first scene: one car in lane 1 at speed 2.6 and one scoreable from
        // spawner 1, then tutorial step 0.
        lanes[1].SpawnCar();

        var car = lanes[1].vehicleList[0];
        
        car.speed = 2.6f;

        spawnManager.spawnerList[1].SpawnScoreable();

        // The first ObstacleScript found is lifted to height 2 and given zero delay and speed 1.2.
        var cone = GameObject.FindObjectOfType<ObstacleScript>().gameObject;
        
        var coneScript = cone.GetComponent<ObstacleScript>();
        
        cone.transform.position = new Vector3(cone.transform.position.x, 2f, cone.transform.position.z);

        coneScript.delay = 0f;
        
        coneScript.speed = 1.2f;

        tm.HandleTutorial(0);
    }

    #region GameEnd
    public void CollisionDetected(GameObject _drone, GameObject _car)
    {
        CameraShake();
        currentRun.score = score;
        crashedDrone = _drone;
        crashedCar = _car;
        GameRunning = false;
        // Pays only the coins gained since the last payout: 8 coins at a first crash pay 8, and
        // after a continue, 15 at the next crash pay 7.
        PlayerScript.instance.playerData.currency += (currentRun.coinsCollected - alreadyAwardedCoins);
        alreadyAwardedCoins = currentRun.coinsCollected;
        // Offers, in order, a continue if one is left and score is at least 1500, else coin
        // doubling if unused and at least 10 coins were taken, else the report after half a
        // second.
        if (canContiniue && score >= 1500)
        {
            keepPlayingGo.SetActive(true);
            DoubleCoinsGo.SetActive(false);
        }
        else if (canDoubleCoins && currentRun.coinsCollected >= 10)
        {
            DoubleCoinsGo.SetActive(true);
            // A DoubleCoins hides the button. The lose screen's script wakes when that screen first
            // opens, and until then nothing has hidden it.
            if (LoseScreenScript.instance != null)
                LoseScreenScript.instance.doubleCoinsBtnGo.SetActive(true);
            keepPlayingGo.SetActive(false);
        }
        else
        {
            Invoke("ShowRunReport", 0.5f);
        }
        // Powerups stay blocked until KeepPlaying or the next StartGame allows them again.
        PowerUpManager.instance.isAllowed = false;
    }

    public void CheckifNewRecord()
    {
        // Strictly greater, so tying the saved high score plays no animation.
        if (score > PlayerScript.instance.playerData.highScore)
        {
            highScoreAnim.SetTrigger("TriggerHS");
            PlayerScript.instance.playerData.highScore = score;
            PlayerScript.instance.SaveLocalGameData();
            PlayerScript.instance.SaveToCloud();
            PlayerScript.AddScoreToLeaderboard("YOUR_LEADERBOARD_ID", (long)score);
        }
    }

    public void ShowRunReport()
    {
        CheckifNewRecord();

        DoubleCoinsGo.SetActive(false);
        keepPlayingGo.SetActive(false);
        
        Debug.Log("Game End");
        
        startBtn.gameObject.SetActive(true);
        UiManager.instance.OpenUi((int)UiManager.UiSection.Retry);
        // GameEnd stops the event routine through GMGameEnd, along with anything else subscribed.
        GameEnd();
    }

    public void RunEnd(bool startGame)
    {
        
        AdmobService.instance.GetRewardAd();
        
        // The run's car count moves into the saved total and is zeroed, so calling RunEnd again
        // adds nothing.
        PlayerScript.instance.playerData.totalCars += currentRun.totalCarsThisRun;
        currentRun.totalCarsThisRun = 0;
        
        if (startGame)
        {
            StartGame();
        }
        
        if (score > PlayerScript.instance.playerData.highScore)
        {
            PlayerScript.instance.playerData.highScore = score;
            PlayerScript.instance.SaveLocalGameData();
            PlayerScript.instance.SaveToCloud();
            PlayerScript.AddScoreToLeaderboard("YOUR_LEADERBOARD_ID", (long)score);
        }

        // Saves locally and to the cloud at every run end, record or not.
        PlayerScript.instance.SaveLocalGameData();
        PlayerScript.instance.SaveToCloud();
        
        // Interstitials show only once 180 s have passed since the scene loaded, and never once
        // no-ads is bought.
        if (Time.timeSinceLevelLoad >= 180f && !PlayerScript.instance.playerData.noAds)
        {
            AdmobService.instance.ShowInterstitialAd();
        }

    }
    
    #endregion

    #region Pause/Resume

    public void KeepPlaying()
    {
        PowerUpManager.instance.isAllowed = true;
        keepPlayingGo.SetActive(false);
        DoubleCoinsGo.SetActive(false);
        canDoubleCoins = true;
        // Destroys the drone and car that CollisionDetected stored.
        Destroy(crashedDrone);
        Destroy(crashedCar);
        // One continue per run: only StartGame and StartTutorial set canContiniue back to true.
        canContiniue = false;
        canDoubleCoins = true;
        // Uses >=, unlike CheckifNewRecord, so a score equal to the record is also sent to the
        // leaderboard, without saving.
        if (score >= PlayerScript.instance.playerData.highScore)
        {
            PlayerScript.instance.playerData.highScore = score;
            PlayerScript.AddScoreToLeaderboard("YOUR_LEADERBOARD_ID", (long)score);
        }
        Debug.Log("Keep Playing");
        GameRunning = true;
        startBtn.gameObject.SetActive(false);
        loseScreen.SetActive(false);
        if (GameStart != null)
            GameStart();
        // The run is live again, but the game stays frozen behind the three-second countdown.
        GeneralUnpause();
    }

    public void ClearGame()
    {
        for (int i = 0; i < lanes.Count; i++)
        {
            for (int j = 0; j < lanes[i].vehicleList.Count; j++)
            {
                // Vehicles are flagged gameEnd first, since Destroy takes effect only at the end
                // of the frame.
                lanes[i].vehicleList[j].GetComponent<VehicleScript>().gameEnd = true;
                Destroy(lanes[i].vehicleList[j].gameObject);
            }
        }

        if (scoreables.Count > 0)
        {
            foreach (var scoreable in scoreables)
            {
                Destroy(scoreable);
            }
        }
    }

    public void Pause()
    {
        IsPaused = true;
        unpauseCounter.gameObject.SetActive(false);
        UiManager.instance.OpenUi((int)UiManager.UiSection.Pause);
        // A timeScale of 0 stops deltaTime-driven movement, the run clock and WaitForSeconds.
        Time.timeScale = 0f;
        resumeBtnGo.SetActive(true);
    }

    public void UnPause()
    {
        StartCoroutine(UnPauseRoutine());
    }

    private IEnumerator UnPauseRoutine()
    {
        IsPaused = true;
        unpauseCounter.gameObject.SetActive(false);
        Time.timeScale = 0f;
        resumeBtnGo.SetActive(false);
        unpauseCounter.gameObject.SetActive(true);
        unPauseOverlay.SetActive(true);
        // Real time is used because scaled time does not move while timeScale is 0.
        float pauseEndTime = Time.realtimeSinceStartup;
        Debug.Log("Pause Started counting");
        while (Time.realtimeSinceStartup - pauseEndTime < 3)
        {
            // F0 rounds the seconds left: 2.6 shows 3 and 0.4 shows 0, so 3 appears for about half
            // a second and 0 for the last half.
            unpauseCounter.text = (3 - (Time.realtimeSinceStartup - pauseEndTime)).ToString("F0");
            // Yielding 0 waits one frame; coroutines still run each frame while timeScale is 0.
            yield return 0;
        }
        Debug.Log("Pause Ended counting");
        Time.timeScale = 1;
        unPauseOverlay.SetActive(false);
        UiManager.instance.OpenUi((int)UiManager.UiSection.Play);
        IsPaused = false;
    }

    public void GeneralUnpause()
    {
        StartCoroutine(GeneralUnpauseRoutine());
    }

    /// <summary>
    /// Same three-second countdown as UnPauseRoutine, but it opens the pause UI itself and hides
    /// the counter at the end; KeepPlaying resumes through it.
    /// </summary>
    private IEnumerator GeneralUnpauseRoutine()
    {
        Debug.Log("Unpausing");
        IsPaused = true;
        UiManager.instance.OpenUi((int)UiManager.UiSection.Pause);
        Time.timeScale = 0f;
        Debug.Log("Unpausing");
        unpauseCounter.gameObject.SetActive(true);
        unPauseOverlay.SetActive(true);
        resumeBtnGo.SetActive(false);
        float pauseEndTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - pauseEndTime < 3)
        {
            unpauseCounter.text = (3 - (Time.realtimeSinceStartup - pauseEndTime)).ToString("F0");
            yield return 0;
        }
        Time.timeScale = 1;
        unPauseOverlay.SetActive(false);
        unpauseCounter.gameObject.SetActive(false);
        UiManager.instance.OpenUi((int)UiManager.UiSection.Play);
        IsPaused = false;
    }

    #endregion

    #region Helpers

    private void PlayMusic()
    {
        // Needs an AudioSource on this GameObject; the music loops for the whole session.
        AudioSource aud = GetComponent<AudioSource>();
        aud.clip = backgroundMusic;
        aud.loop = true;
        aud.Play();
    }

    public float GetDifficulty()
    {
        // Grows linearly and is not clamped: 2500 of 10000 gives 0.25, and 15000 gives 1.5.
        return score / maxDiffScore;
    }

    #endregion

    #region Testing

    private void OnApplicationQuit()
    {
        // runNum counts only runs started after the slide tutorial.
        AnalyticsManager.LogEventInt("Session_Runs","Total_Runs", runNum);
    }

    #endregion
}
