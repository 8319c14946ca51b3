/*
 * Spawns scoreables from randomly chosen spawners in a repeating loop that runs between
 * GameManager's start and end events. GameStart restarts SpawnObstacle. Each pass spawns once,
 * passing modifiedSpeed while the drone speed event is active, then waits a random time between
 * the min and max spawn times and starts itself again. GameEnd stops the loop. Start must have
 * cached em and gm before the first GameStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    public static SpawnManager instance;
    public List<Spawner> spawnerList;
    [HideInInspector]

    public float modifiedSpeed;
    GameManager gm;
    EventManager em;

    void Awake()
    {
        // A second copy only logs a message, and instance keeps the first one.
        if (instance == null) instance = this;
        else Debug.Log("Found another SpawnManager On : " + gameObject.name);


    }

    // Start is called before the first frame update
    void Start()
    {
        em = EventManager.instance;
        gm = GameManager.instance;

    }



    public void GameStart()
    {

        // Stops a running loop so that repeated starts never run two spawn chains.
        StopAllCoroutines();
        StartCoroutine(SpawnObstacle());
    }

    public IEnumerator SpawnObstacle()
    {
        if (em.droneSpeedEventActive)
        {
            spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable(modifiedSpeed);
        }
        else
        {
            spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable();
        }

        yield return new WaitForSeconds(Random.Range(gm.minSpawnTime, gm.maxSpawnTime));
        StartCoroutine(SpawnObstacle());



    }
    public void GameEnd()
    {
        StopAllCoroutines();
    }

    public void SpawnDrone()
    {
        spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable();

    }

    public void SpawnDrone(float speed)
    {
        spawnerList[Random.Range(0, spawnerList.Count)].SpawnScoreable(speed);
    }

    void OnEnable()
    {
        GameManager.GameStart += GameStart;
        GameManager.GameEnd += GameEnd;

    }
    void OnDisable()
    {
        GameManager.GameStart -= GameStart;
        GameManager.GameEnd -= GameEnd;
    }
}
