/*
 * Spawns vehicles into one lane and turns taps on the lane into stop-and-go and boost commands for
 * its vehicles. Start adds the lane to GameManager's lane list and moves the trigger collider to
 * the entry end. GameStart resets speed, boost state and coroutines, resumes Spawner and merges
 * owned cars from the save data into carList. A spawn happens only while the lane is ready and no
 * vehicle is still inside its trigger; carsInsideTrigger fills on spawn and empties in
 * OnTriggerExit2D. A tap held past gm.tapDelay stops every vehicle until release; a second tap
 * inside that window boosts them all and starts a cooldown that the arrow sprites fade back in
 * over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(Collider2D))]
public class LaneScript: MonoBehaviour
{
    /// <summary>
    /// Chooses the entry end: UP puts the trigger 7 units below the lane centre and spawns at the
    /// lowest marker, DOWN does the opposite.
    /// </summary>
    public enum Direction { UP, DOWN}

    /// <summary>
    /// Holds the latest StartSpawning coroutine; each cycle replaces it, so StopSpawning and
    /// GameStart act on the current one.
    /// </summary>
    public IEnumerator Spawner;

    /// <summary>
    /// Speed handed to the next spawned vehicle; every spawn rerolls it, and AddLaneSpeed shifts it
    /// for a while.
    /// </summary>
    public float carSpeed;
    public float spawnInterval;

    /// <summary>
    /// Prefabs picked at random on spawn, so it must be non-empty before SpawnCar or ForceCarSpawn
    /// runs.
    /// </summary>
    public List<GameObject> carList;
    /// <summary>
    /// Every vehicle this lane spawned; StopLane, GoLane and the double-tap boost all walk this
    /// list.
    /// </summary>
    public List<VehicleScript> vehicleList;
    /// <summary>
    /// Vehicles that have not yet left the entry trigger; while any remain, no new vehicle is
    /// spawned.
    /// </summary>
    public List<VehicleScript> carsInsideTrigger;

    public Direction direction;
    public Collider2D trigger;
    public List<SpriteRenderer> boostArrows;

    float delay;
    /// <summary>
    /// False while the lane is held by StopLane; GoLane, GameStart and any vehicle leaving the
    /// trigger set it back to true.
    /// </summary>
    public bool isReady = true;
    private GameManager gm;

    public bool boostReady = true;
    private bool doubleTap;
    IEnumerator doubletapListener;
    int tapped;
    /// <summary>
    /// Mouse is still down on the lane; DoubleTapListener reads it when its window closes to tell a
    /// hold from a tap.
    /// </summary>
    private bool isPressed;

    private float boostCooldown;
    /// <summary>
    /// Run time of the last boost; the cooldown check and the arrow alpha both measure from it.
    /// </summary>
    private float timeOfLastBoost;

    /// <summary>
    /// Speed captured in Start so GameStart can undo the drift that spawns and boosts leave in
    /// carSpeed.
    /// </summary>
    float originalSpeed;

    // Start is called before the first frame update
    void Start()
    {
        delay = Random.Range(0f, 4f);
        vehicleList = new List<VehicleScript>();
        gm = GameManager.instance;
        // The Contains check keeps a lane from being listed twice when Start runs again.
        if (!gm.lanes.Contains(this))
        {
            gm.lanes.Add(this);
        }
        if (direction == Direction.UP)
        {
            trigger.offset = new Vector2(0, -7);
        }
        else
        {
            trigger.offset = new Vector2(0, 7);
        }

        boostCooldown = gm.boostRechargeTime;
        originalSpeed = carSpeed;
    }

    // Update is called once per frame
    void Update()
    {
        BoostArrowLogic();
    }

    public void ResetLane()
    {
        
    }


    private void BoostArrowLogic()
    {
        if (gm.GameRunning && !boostReady)
        {
            foreach (SpriteRenderer arrow in boostArrows)
            {
                Color c = arrow.color;
                // Alpha climbs linearly from 0 to 1 over the cooldown, e.g. 2 s after a boost with
                // a 5 s cooldown the arrows sit at 0.4.
                c.a = (gm.timeSinceRunStart - timeOfLastBoost) / boostCooldown;
                arrow.color = c;
            }

            if (timeOfLastBoost + boostCooldown < gm.timeSinceRunStart && !boostReady)
            {
                boostReady = true;
            }
        }
    }

    public void AddLaneSpeed(float amount, float duration)
    {
        StartCoroutine(AddLaneSpeedRoutine(amount, duration));
    }

    /// <summary>
    /// Each call takes off only its own amount when it ends, so overlapping calls leave the lane
    /// at the speed it would have without them.
    /// </summary>
    IEnumerator AddLaneSpeedRoutine(float amount, float duration)
    {
        carSpeed += amount;
        yield return new WaitForSeconds(duration);
        carSpeed -= amount;
    }

    public void GameStart()
    {
        // Stopping everything first keeps a pending AddLaneSpeedRoutine from later subtracting its
        // amount from the freshly restored speed, and ends the previous run's tap listener.
        StopAllCoroutines();

        carSpeed = originalSpeed;
        isReady = true;

        boostReady = true;
        foreach (SpriteRenderer arrow in boostArrows)
        {
            arrow.color = Color.white;
        }

        if (Spawner != null)
        {
            StartCoroutine(Spawner);
        }

        PowerUpManager pum = PowerUpManager.instance;

        //Getting Car List from save data
        if (PlayerScript.instance.playerData == null)
        {
            //Default Profile is applied
            PlayerScript.instance.CreateNewProfile();
        }

        SaveData data = PlayerScript.instance.playerData;

        // Each saved car id is matched against PowerUpManager's catalog; CheckCarUsed keeps
        // repeated GameStart calls from adding the same prefab twice.
        if (data.carList != null && data.carList.Count > 0)
        {
            for (int i = 0; i < data.carList.Count; i++)
            {
                for (int j = 0; j < pum.carList.Count; j++)
                {
                    if (pum.carList[j].id == data.carList[i] && !CheckCarUsed(pum.carList[j].carPrefab))
                    {
                        Debug.Log("New Car Added");
                        carList.Add(pum.carList[j].carPrefab);
                    }
                }
            }
        }
    }

    private bool CheckCarUsed(GameObject carGo)
    {
        for (int i = 0; i < carList.Count; i++)
        {
            if (carGo == carList[i])
                return true;
        }

        return false;
    }

    private void StartSpawner()
    {
        StartCoroutine(Spawner);
    }

    public void SpawnCar()
    {


        // A spawn needs a ready lane with an empty trigger and no car-speed event. During the
        // event this lane forces a spawn on itself when it has no vehicles, otherwise on a random
        // registered lane, and that lane may still refuse because ForceCarSpawn checks its own
        // trigger.
        if (isReady && carsInsideTrigger.Count == 0 && !EventManager.instance.carSpeedEventActive)
        {
            GameObject carGo = Instantiate(carList[Random.Range(0, carList.Count)]);
            carGo.transform.position = GetPosition();
            // The trigger offset moves the vehicle into the entry trigger, so it counts as
            // blocking until it drives out.
            carGo.transform.position += new Vector3(trigger.offset.x, trigger.offset.y,0);

            VehicleScript vs = carGo.GetComponent<VehicleScript>();
            vs.ls = this;

            // The roll is ±20% of the current value, e.g. 10 gives 8–12. Because each roll starts
            // from the last one, speed wanders between spawns and only the GameManager clamp
            // bounds it.
            carSpeed = Random.Range(carSpeed - carSpeed / 5.0f, carSpeed + carSpeed / 5.0f);
            if (carSpeed > gm.maxCarSpeed)
            {
                carSpeed = gm.maxCarSpeed;
            }
            else if (carSpeed < gm.minCarSpeed)
            {
                carSpeed = gm.minCarSpeed;
            }
            vs.speed = carSpeed;
            vs.direction = direction;

            // Listing the vehicle at once blocks the next spawn until OnTriggerExit2D removes it.
            carsInsideTrigger.Add(carGo.GetComponent<VehicleScript>());
            vehicleList.Add(carGo.GetComponent<VehicleScript>());
        }
        else if (EventManager.instance.carSpeedEventActive)
        {
            //do it on a random lane
            if(vehicleList.Count == 0)
            {
                ForceCarSpawn();
            }
            else
            {
                GameManager.instance.lanes[Random.Range(0, GameManager.instance.lanes.Count)].ForceCarSpawn();
            }
        }
    }

    /// <summary>
    /// Same spawn as SpawnCar but without the car-speed event check, so SpawnCar can route event
    /// spawns here.
    /// </summary>
    public void ForceCarSpawn()
    {
        if (isReady && carsInsideTrigger.Count == 0)
        {
            GameObject carGo = Instantiate(carList[Random.Range(0, carList.Count)]);
            carGo.transform.position = GetPosition();
            carGo.transform.position += new Vector3(trigger.offset.x, trigger.offset.y, 0);

            VehicleScript vs = carGo.GetComponent<VehicleScript>();
            vs.ls = this;

            carSpeed = Random.Range(carSpeed - carSpeed / 5.0f, carSpeed + carSpeed / 5.0f);
            if (carSpeed > gm.maxCarSpeed)
            {
                carSpeed = gm.maxCarSpeed;
            }
            else if (carSpeed < gm.minCarSpeed)
            {
                carSpeed = gm.minCarSpeed;
            }
            vs.speed = carSpeed;
            vs.direction = direction;

            carsInsideTrigger.Add(carGo.GetComponent<VehicleScript>());
            vehicleList.Add(carGo.GetComponent<VehicleScript>());
        }
    }
    IEnumerator StartSpawning()
    {
        // If the lane is blocked, SpawnCar is tried again once after 0.1 s. After that the routine
        // waits the interval plus up to 1 s and restarts as a new coroutine, kept in Spawner.
        if(isReady && carsInsideTrigger.Count == 0)
        {
            SpawnCar();
        }
        else
        {
            // SpawnCar checks the lane again when invoked, so a lane that is still blocked skips
            // this cycle.
            Invoke("SpawnCar", 0.1f);
            yield return null;
        }

        yield return new WaitForSeconds(spawnInterval + Random.Range(0f, 1f));

        Spawner = StartSpawning();
        StartCoroutine(Spawner);

    }

    Vector3 GetPosition()
    {
        Vector3 spawnPosition = transform.position;
        if (direction == Direction.UP)
        {
            for (int i = 0; i < transform.GetChild(0).childCount; i++)
            {
                if (transform.GetChild(0).GetChild(i).transform.position.y < spawnPosition.y)
                {
                    // The stored value carries the first child's y, which the final subtraction
                    // removes. With the first child at y 0, UP yields the lowest marker's y, or
                    // the lane's own y if no marker is lower.
                    spawnPosition.y = transform.GetChild(0).GetChild(i).transform.position.y + transform.GetChild(0).transform.position.y;
                }
            }
        }
        else
        {
            for (int i = 0; i < transform.GetChild(0).childCount; i++)
            {
                if (transform.GetChild(0).GetChild(i).transform.position.y > spawnPosition.y)
                {
                    spawnPosition.y = transform.GetChild(0).GetChild(i).transform.position.y + transform.GetChild(0).transform.position.y;
                }
            }
        }

        spawnPosition += new Vector3(0, -transform.GetChild(0).position.y, 0);

        return spawnPosition;
    }

    public void StopLane()
    {
        isReady = false;
        for (int i = 0; i < vehicleList.Count; i++)
        {
            vehicleList[i].isMoving = false;
        }
    }

    public void GoLane()
    {
        isReady = true;
        for (int i = 0; i < vehicleList.Count; i++)
        {
            vehicleList[i].isMoving = true;
        }
    }

    /// <summary>
    /// Any vehicle leaving reopens the lane, so isReady also returns to true here after StopLane.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<VehicleScript>())
        {
            isReady = true;
            carsInsideTrigger.Remove(collision.GetComponent<VehicleScript>());
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Scoreable"))
        {
        }
    }

    public void StopSpawning()
    {
        // Spawner holds the running spawn loop.
        if (Spawner != null)
        {
            StopCoroutine(Spawner);
        }
    }

    void OnMouseDown()
    {
        isPressed = true;
        if (gm.GameRunning && !gm.IsPaused && TutorialManager.instance.inputAllowed)
        {
            if (doubleTap && boostReady)
            {
                // Stopping the pending listener keeps it from calling StopLane after this second
                // press.
                StopCoroutine(doubletapListener);

                    //Boost Car
                    foreach (VehicleScript vehicle in vehicleList)
                    {
                        vehicle.DoubleTapBoost();
                    }

                    //Clear visuals;
                    foreach (SpriteRenderer arrow in boostArrows)
                    {
                        Color c = arrow.color;
                        c.a = 0;
                        arrow.color = c;
                    }

                    boostReady = false;
                    // Re-reading the recharge time lets a changed gm.boostRechargeTime apply to
                    // this cooldown.
                    boostCooldown = gm.boostRechargeTime;
                    timeOfLastBoost = gm.timeSinceRunStart;
                    doubleTap = false;
            }
            else
            {
                // A press without a ready boost opens a new tap window and replaces the stored
                // listener.
                doubletapListener = DoubleTapListener();
                StartCoroutine(doubletapListener);
            }
        }
        
    }

    IEnumerator DoubleTapListener()
    {
        // At a near-zero timeScale, such as when paused, no double-tap window opens, but the hold
        // check still runs after the delay. Tutorial step 2 waits, frozen, for a double tap.
        if(Time.timeScale > 0.05f || TutorialManager.instance.currentTut == 2)
        {
            doubleTap = true;
        }


        yield return new WaitForSeconds(gm.tapDelay);

        doubleTap = false;

        // Still held when the window ends, so the tap becomes a hold and the lane stops until
        // OnMouseUp calls GoLane.
        if(isPressed)
        {
            StopLane();
        }
    }

    public bool DoubleTapped()
    {

        if (doubleTap)
        {
            return true;
        }

        return false;
    }

    void OnMouseUp()
    {
        isPressed = false;
        // Release resumes the lane only while a game is running.
        if (gm.GameRunning)
        {
            GoLane();
        }
    }
}
