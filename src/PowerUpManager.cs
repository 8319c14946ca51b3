/*
 * Keeps the powerup and car catalogs and runs powerup gameplay through its static instance. Two
 * coroutines restart themselves: one places the id 4 entry by its level's spawn probability, the
 * other places other available powerups on random registered lanes. Shield (id 1) and multiplier
 * (id 3) timers fade carAlpha and remaining-time fractions from 1 to 0, and each adds its duration
 * to powerupDelay to hold back the next powerup spawn. GameManager's static events drive it;
 * GameEnd stops every coroutine, ends both effects and destroys all PowerupScript objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Catalog entry linking a saved car id to its prefab; LaneScript.GameStart and GetCarById look
/// cars up by id.
/// </summary>
[System.Serializable]
public class CarInfo
{
    public int id;
    public int cost;
    public GameObject carPrefab;
}

public class PowerUpManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later managers only log and keep their own state.
    /// </summary>
    public static PowerUpManager instance;

    [Header("Settings")]
    public List<PowerupInfo> allPowerups;
    public List<CarInfo> carList;


    [Space(30)]
    public bool shieldActive;
    public bool scoreMultiplierActive;
    /// <summary>
    /// AddSpareTire sets this to 1, so several pickups do not stack.
    /// </summary>
    public int spareTires;

    /// <summary>
    /// Wait between non-coin powerup spawns; SetPowerupInterval swaps it for a while, and GameStart
    /// and GameEnd restore originalPowerupTime.
    /// </summary>
    public float powerupIntervals;
    [SerializeField] float coinSpawnInterval;
    private float originalPowerupTime;

    public GameObject powerupPrefab;
    [SerializeField] Sprite shieldSprite;
    [SerializeField] Sprite scoreMultiplierSprite;

    [SerializeField] Transform powerUpContainer;

    [Header("Powerups as Prefabs")]
    public GameObject shieldGo;
    public GameObject coinGo;
    public GameObject timeWarpGo;
    public GameObject scoreMultiplierGo;

    /// <summary>
    /// Set to 1 when a shield or multiplier starts and then falls linearly to 0 over its duration.
    /// </summary>
    public float carAlpha;

    [HideInInspector]
    public float shieldRemainingTime;
    [HideInInspector]
    public float multiplierRemainingTime;

    [Space(20)]
    [Header("PowerUpSettings")]
    [SerializeField] public float skillTimeOnRoad = 3f;
    [SerializeField] public float scoreMultDuration = 10f;
    [SerializeField] float shieldDuration = 5f;

    [HideInInspector]
    public float powerupDelay;

    GameManager gm;

    float randomFloat;

    IEnumerator shieldRoutine;
    IEnumerator multiplierRoutine;

    /// <summary>
    /// While false, both spawn loops keep running but place nothing.
    /// </summary>
    public bool isAllowed = true;

    private void Awake()
    {
        //Implements a singeleton
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found a second powerup manager at " + gameObject.name);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        gm = GameManager.instance;
        // Interval captured before any timed change, so later resets have a base value.
        originalPowerupTime = powerupIntervals;
        GameManager.GameStart += GameStart;
        GameManager.GameEnd += StopSpawner;

    }

    // The game events are static and outlive this component, so the handlers that Start added
    // are taken off.
    void OnDestroy()
    {
        GameManager.GameStart -= GameStart;
        GameManager.GameEnd -= StopSpawner;
    }

    public void SyncPlayerPowerupInfo()
    {
        // Copies level and availability from the singleton's entries onto this component's entries
        // with the same Title; every matching pair is applied.
        List<PowerupInfo> listToCopy = instance.allPowerups;

        for (int i = 0; i < listToCopy.Count; i++)
        {
            for (int j = 0; j < allPowerups.Count; j++)
            {
                if(listToCopy[i].Title == allPowerups[j].Title)
                {
                    allPowerups[j].lvl = listToCopy[i].lvl;
                    allPowerups[j].available = listToCopy[i].available;
                }
            }
        }
    }


    /// <summary>
    /// When the duration ends the interval goes back to originalPowerupTime, not to a value set by
    /// another call still running.
    /// </summary>
    public void SetPowerupInterval(float time, float duration)
    {
        StartCoroutine(TimedIntervalRoutine(time, duration));
    }

    IEnumerator TimedIntervalRoutine(float time, float duration)
    {
        powerupIntervals = time;
        yield return new WaitForSeconds(duration);
        powerupIntervals = originalPowerupTime;
    }

    void OnEnable()
    {
        GameManager.GameEnd += GameEnd;
    }

    public void GameStart()
    {
        powerupIntervals = originalPowerupTime;
        isAllowed = true;

        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // during the loop.
        if(powerUpContainer.childCount > 0)
        {
            for (int i = 0; i < powerUpContainer.childCount; i++)
            {
                Destroy(powerUpContainer.GetChild(i).gameObject);
            }
        }
    }

    void OnDisable()
    {
        GameManager.GameEnd -= GameEnd;
    }

    // Game End logic
    public void GameEnd()
    {
        //init powerups
        powerupIntervals = originalPowerupTime;

        // Removes StartSpawner from the static GameStart event, so the next start does not call it
        // through that subscription.
        GameManager.GameStart -= StartSpawner;
        StopAllCoroutines();
        // The shield and multiplier timers are stopped with the rest, so both end here.
        CarShielding(false);
        scoreMultiplierActive = false;
        carAlpha = 0;

        // Every PowerupScript in the scene is removed, both spawned and left over.
        PowerupScript[] pws = GameObject.FindObjectsOfType<PowerupScript>();
        foreach (var pw in pws)
        {
            Destroy(pw.gameObject);
        }
    }

    public void StopSpawner()
    {
        StopCoroutine(SpawnPowerupEnum());
    }

    /// <summary>
    /// Starts both spawn loops; each one restarts itself after every cycle.
    /// </summary>
    public void StartSpawner()
    {
        StopCoroutine(SpawnPowerupEnum());
        StopCoroutine(StartCoinSpawn());

        StartCoroutine(SpawnPowerupEnum());
        StartCoroutine(StartCoinSpawn());

    }

    public IEnumerator StartCoinSpawn()
    {
        yield return new WaitForSeconds(coinSpawnInterval);

        if(isAllowed)
        {

            //spawn a coin at random lane
            float spawnChance = Random.Range(0, 100);
            

            if (GetPowerupById(4).levelInfo[GetPowerupById(4).lvl].probability > spawnChance) { 

                int index = Random.Range(0, gm.lanes.Count);
                // The integer range puts y at -4 through 3, parented to the chosen lane.
                Vector2 position = new Vector2(gm.lanes[index].transform.position.x, Random.Range(-4, 4));

                PowerupInfo pwu = GetPowerupById(4);
                GameObject powerUpGo = Instantiate(pwu.go, gm.lanes[index].transform);
                powerUpGo.transform.position = position;
            }
            else
            {
                Debug.Log("Didnt Spawn A coin");
            }

            
        }

        // Restarts even when spawning is blocked, so the loop outlives BlockPowerups.
        StartCoroutine(StartCoinSpawn());
    }

    public IEnumerator SpawnPowerupEnum()
    {
        //Implements a delay if a particle effect is spawned so that both don't spawn at the same time.
        float time = 0;
        // Waits the whole stored delay, including any added meanwhile, and then uses it up.
        while (time < powerupDelay)
        {
            yield return null;
            time += Time.deltaTime;
        }
        powerupDelay = 0;

        yield return new WaitForSeconds(powerupIntervals);

        if (isAllowed)
        {
            int index = Random.Range(0, gm.lanes.Count);
            Vector2 position = new Vector2(gm.lanes[index].transform.position.x, Random.Range(-4, 4));

            PowerupInfo pwu = GetNonCoinPowerupInfo();

            // Null when no non-coin powerup is available; the cycle is skipped and the loop goes
            // on.
            if(pwu != null)
            {
                GameObject powerUpGo = Instantiate(pwu.go, gm.lanes[index].transform);
                powerUpGo.transform.position = position;
            }
        }

        StartCoroutine(SpawnPowerupEnum());
    }

    /// <summary>
    /// Places one powerup prefab at pos; SPARETIRE and unknown types create nothing and return
    /// null.
    /// </summary>
    public PowerupScript SpawnPowerup(PowerupScript.Powerup type, Vector2 pos)
    {
        PowerupScript ps = null;
        switch (type)
        {
            case PowerupScript.Powerup.SHIELD:
                GameObject shieldPowerup = Instantiate(shieldGo);
                shieldPowerup.transform.position = pos;

                ps = shieldPowerup.GetComponent<PowerupScript>();

                break;
            case PowerupScript.Powerup.SPARETIRE:
                break;
            case PowerupScript.Powerup.SCOREMULTIPLIER2X:
                GameObject multiplierPowerUp = Instantiate(scoreMultiplierGo);
                multiplierPowerUp.transform.position = pos;

                ps = multiplierPowerUp.GetComponent<PowerupScript>();
                break;
            case PowerupScript.Powerup.COIN1X:
                GameObject coinpowerup = Instantiate(coinGo);
                coinpowerup.transform.position = pos;
                ps = coinpowerup.GetComponent<PowerupScript>();
                break;
            default:
                break;
        }

        return ps;
    }

    /// <summary>
    /// Counting available entries first guarantees the retry loop ends. Each pick is uniform among
    /// the available ones, e.g. 2 of 4 available means each draw hits with chance 1/2.
    /// </summary>
    public PowerupInfo UseRandomPowerupInfo()
    {
        PowerupInfo pi = null;

        if (allPowerups.Count > 0)
        {
            //Checking if any Powerups are available
            int numAvailable = 0;
            for (int i = 0; i < allPowerups.Count; i++)
            {
                if (allPowerups[i].available)
                {
                    numAvailable++;
                }
            }

            //Found at least one available Powerups
            if (numAvailable > 0)
            {
                //Getting random info until an available powerups is found is obtained.
                while (pi == null) 
                {
                    int randomPowerup = Random.Range(0, allPowerups.Count);

                    if (allPowerups[randomPowerup].available)
                    {
                        pi = allPowerups[randomPowerup];
                    }           
                }
            }
            //found no available powerups
            else
            {
                return null;
            }
        }
        else
        {
            Debug.Log("Not Enough Powerups");
            return null;
        }

        return pi;
    }

    /// <summary>
    /// Same draw as UseRandomPowerupInfo but skips any entry whose Title equals the id 4 entry's,
    /// so an id 4 entry must exist.
    /// </summary>
    public PowerupInfo GetNonCoinPowerupInfo()
    {
        PowerupInfo pi = null;

        if (allPowerups.Count > 0)
        {
            //Checking if any Powerups are available
            int numAvailable = 0;
            for (int i = 0; i < allPowerups.Count; i++)
            {
                if (allPowerups[i].available && allPowerups[i].Title != GetPowerupById(4).Title)
                {
                    numAvailable++;
                }
            }

            //Found at least one available Powerups
            if (numAvailable > 0)
            {
                //Getting random info until an available powerups is found is obtained.
                while (pi == null)
                {
                    int randomPowerup = Random.Range(0, allPowerups.Count);

                    if (allPowerups[randomPowerup].available && allPowerups[randomPowerup].Title != GetPowerupById(4).Title)
                    {
                        pi = allPowerups[randomPowerup];
                    }
                }
            }
            //found no available powerups
            else
            {
                return null;
            }
        }
        else
        {
            Debug.Log("Not Enough Powerups");
            return null;
        }

        return pi;
    }

    /// <summary>
    /// Tries one random y in the lane's column and refuses it, leaving go unmoved, when a car is
    /// closer than half its box-collider height.
    /// </summary>
    bool PositionPowerup(GameObject go, LaneScript ls)
    {
        Vector2 position = new Vector2(go.transform.position.x, Random.Range(-4, 4));

        //Checking if the Powerup is too close to a car.
        for (int i = 0; i < ls.vehicleList.Count; i++)
        {
            if (Vector2.Distance(position, ls.vehicleList[i].transform.position) < ls.vehicleList[i].GetComponent<BoxCollider2D>().size.y/2)
            {
                return false;
            }
        }

        go.transform.position = position;
        return true;
    }

    public void StopAllSpawning()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Applies the state to vehicles present on registered lanes now; vehicles spawned later are
    /// not updated here.
    /// </summary>
    public void CarShielding(bool state)
    {

        //Powerup Logic
        shieldActive = state;

        for (int i = 0; i < gm.lanes.Count; i++)
        {
            foreach (VehicleScript vs in gm.lanes[i].vehicleList)
            {
                vs.ShieldState(state);
            }
        }

        // A new shield replaces the running timer.
        if (shieldRoutine != null)
        {
            StopCoroutine(shieldRoutine);
        }

        // Only true starts a timer; false just stops it, which is how the timer's end and GameEnd
        // switch the shield off.
        if(state)
        {
            shieldRoutine = ShieldCounter();
            StartCoroutine(shieldRoutine);
        }
    }

    public IEnumerator ShieldCounter()
    {
        // Adding the shield's duration makes the next powerup spawn wait until the shield has run
        // out.
        powerupDelay += GetPowerupById(1).levelInfo[GetPowerupById(1).lvl].duration;
        carAlpha = 1;

        //these values are level dependant

        shieldDuration = GetPowerupById(1).levelInfo[GetPowerupById(1).lvl].duration;

        float time = 0;
        while (time < shieldDuration) 
        {
            // E.g. a 5 s shield 2 s in gives 0.6.
            carAlpha = (shieldDuration - time) / shieldDuration;
            shieldRemainingTime = ((shieldDuration - time)/ shieldDuration);
            yield return 0;
            time += Time.deltaTime;
        }

        carAlpha = 0;
        //the shield get destroyed
        Debug.Log("Shield Destroyed");
        CarShielding(false);
    }

    /// <summary>
    /// The last entry with a matching Title wins; returns null if none matches.
    /// </summary>
    public PowerupInfo GetPowerupByName(string pn)
    {
        PowerupInfo powerupInfo = null;

        for(int i = 0; i < allPowerups.Count; i++)
        {
            if(allPowerups[i].Title == pn)
            {
                powerupInfo = allPowerups[i];
            }
        }

        return powerupInfo;
    }

    /// <summary>
    /// The last entry with a matching id wins; returns null if none matches.
    /// </summary>
    public PowerupInfo GetPowerupById(int id)
    {
        PowerupInfo powerupInfo = null;

        for (int i = 0; i < allPowerups.Count; i++)
        {
            if (allPowerups[i].id == id)
            {
                powerupInfo = allPowerups[i];
            }
        }

        return powerupInfo;
    }

    /// <summary>
    /// Returns 0 and logs when the id is missing or its current level lasts 0 s.
    /// </summary>
    public float GetDurationById(int id)
    {
        float returnFloat = 0;

        for (int i = 0; i < allPowerups.Count; i++)
        {
            if (allPowerups[i].id == id)
            {
                returnFloat = allPowerups[i].levelInfo[allPowerups[i].lvl].duration;
            }
        }

        if (returnFloat == 0)
        {
            Debug.Log("Powerup Duration is 0");
        }

        return returnFloat;
    }

    public bool CheckIfCarOwned(int carId)
    {
        // Needs playerData to be set, as GameStart in LaneScript ensures through CreateNewProfile.
        SaveData data = PlayerScript.instance.playerData;

        for (int i = 0; i < data.carList.Count; i++)
        {
            if (data.carList[i] == carId)
                return true;
        }

        return false;
    }

    public void ActivateScoreMultiplier()
    {
        // A new multiplier replaces the running timer.
        if (multiplierRoutine != null)
        {
            StopCoroutine(multiplierRoutine);
        }
        multiplierRoutine = ScoreMultiplierRoutine();
        StartCoroutine(multiplierRoutine);
    }

    IEnumerator ScoreMultiplierRoutine()
    {
        powerupDelay += GetPowerupById(3).levelInfo[GetPowerupById(3).lvl].duration;
        //these values are level dependant
        scoreMultDuration = GetPowerupById(3).levelInfo[GetPowerupById(3).lvl].duration;
        // The multiplier is set to 2 for the level's duration; calling this again adds delay and
        // another bonus, and this routine starts over.
        gm.ModifyScoreMultiplier(scoreMultDuration, 1);
        carAlpha = 1;
        scoreMultiplierActive = true;

        float time = 0;
        while (time < scoreMultDuration)
        {
            carAlpha = (scoreMultDuration - time) / scoreMultDuration;
            multiplierRemainingTime = (scoreMultDuration - time) / scoreMultDuration;
            yield return 0;
            time += Time.deltaTime;
        }
        carAlpha = 0;
        scoreMultiplierActive = false;
    }


    public void AddSpareTire()
    {
        spareTires = 1;
    }

    public void RemoveSpareTire()
    {
        spareTires--;
    }

    public void AddCoins(int amount)
    {
        // Adds to the current run's coin count and refreshes every UI element.
        GameManager.instance.currentRun.coinsCollected += amount;
        UiManager.instance.UpdateAllUi();
    }

    public void BlockPowerups(float time)
    {
        // With overlapping calls, the first one to end turns spawning back on.
        StartCoroutine(BlockPowerupRoutine(time));
    }

    public IEnumerator BlockPowerupRoutine(float time)
    {
        isAllowed = false;
        yield return new WaitForSeconds(time);
        isAllowed = true;
    }

    /// <summary>
    /// Returns the first car with this id; otherwise logs an error and returns null.
    /// </summary>
    public CarInfo GetCarById(int carId)
    {
        CarInfo info = null;
        for (int i = 0; i < carList.Count; i++)
        {
            if (carId == carList[i].id)
            {
                return carList[i];
            }
        }

        if(info == null)
        {
            Debug.LogError("Requsted Car id Not found in Car list.");
        }

        return info;
    }
}
