/*
 * Spawns obstacle cars from a random prefab in scoreables, sets their speed and registers each in
 * GameManager's scoreables list; nothing spawns while GameManager is in debug mode.
 * SpawnScoreable() puts cars on one of the listed spawn points, avoiding this spawner's previous
 * point and the row the paired otherSpawner used last. The other two spawn methods place cars at a
 * random spot in the box between this spawner's first two children. Spawners left of x = 0 mirror
 * the car horizontally.
 */
using System.Collections.Generic;
using UnityEngine;
public class Spawner : MonoBehaviour {
    public GameObject[] scoreables;
    /// <summary>
    /// Only its lastSpawned point is read, to keep the two spawners off the same row.
    /// </summary>
    [SerializeField] Spawner otherSpawner;
    [SerializeField] List<GameObject> spawnPoints;
    GameManager gm;

    // Start is called before the first frame update
    GameObject lastSpawned;
    void Start() {
        gm = GameManager.instance;

    }

    // Update is called once per frame
    void Update() {
    }
    public void SpawnScoreable() {
        if (!gm.debug) {
            GameObject tempCarGo = Instantiate(scoreables[Random.Range(0, scoreables.Length)]);
            tempCarGo.transform.position = GetRandomSpawnPoint();
            ObstacleScript tempScript = tempCarGo.GetComponent<ObstacleScript>();
            // Speed is GameManager's current speed plus or minus a fifth, then clamped. At
            // currentSpeed 10 it falls between 8 and 12, and with maxObsSpeed 11 anything above 11
            // becomes 11.
            tempScript.speed = Random.Range(gm.currentSpeed - gm.currentSpeed / 5,
                gm.currentSpeed + gm.currentSpeed / 5);
            if (tempScript.speed > gm.maxObsSpeed) {
                tempScript.speed = gm.maxObsSpeed;
            } else if (tempScript.speed < gm.minObsSpeed) {
                tempScript.speed = gm.minObsSpeed;
            }

            gm.scoreables.Add(tempCarGo);
            // Negating localScale.x flips the car so it faces the other way on the left side.
            if (transform.position.x < 0) {
                tempCarGo.transform.localScale = new Vector3(-tempCarGo.transform.localScale.x, tempCarGo.transform.localScale.y, tempCarGo.transform.localScale.z);
            }
        }
    }
    Vector3 GetRandomSpawnPoint() {
        Vector3 rndPos = Vector3.zero;
        // With no points the error is logged and Vector3.zero is returned, so the car appears at
        // the origin.
        if (spawnPoints.Count < 1) {
            Debug.LogError("GetRandomSpawnPoint Has 0 Points");
        } else {
            int randomInt = Random.Range(0, spawnPoints.Count);
            // Draws again while the point is this spawner's last one or on the other spawner's last
            // row. When no point is free of both, as with a single point, the first draw stands.
            if (otherSpawner.lastSpawned && spawnPoints.Exists(p => p != lastSpawned && p.transform.position.y != otherSpawner.lastSpawned.transform.position.y)) {
                while (lastSpawned == spawnPoints[randomInt] || otherSpawner.lastSpawned.transform.position.y == spawnPoints[randomInt].transform.position.y) {
                    randomInt = Random.Range(0, spawnPoints.Count);
                }
            }
            lastSpawned = spawnPoints[randomInt];
            rndPos = spawnPoints[randomInt].transform.position;
        }
        return rndPos;
    }

    /// <summary>
    /// Works like SpawnScoreable() but uses GetRandPos and returns the car's ObstacleScript, or
    /// null in debug mode.
    /// </summary>
    public ObstacleScript SpawnScoreableReturn() {
        ObstacleScript tempScript = null;
        if (!gm.debug) {

            GameObject tempCarGo = Instantiate(scoreables[Random.Range(0, scoreables.Length)]);
            tempCarGo.transform.position = GetRandPos();
            tempScript = tempCarGo.GetComponent<ObstacleScript>();
            tempScript.speed = Random.Range(gm.currentSpeed - gm.currentSpeed / 5,
                gm.currentSpeed + gm.currentSpeed / 5);
            if (tempScript.speed > gm.maxObsSpeed) {
                tempScript.speed = gm.maxObsSpeed;
            } else if (tempScript.speed < gm.minObsSpeed) {
                tempScript.speed = gm.minObsSpeed;
            }

            gm.scoreables.Add(tempCarGo);
            if (transform.position.x < 0) {
                tempCarGo.transform.localScale = new Vector3(-tempCarGo.transform.localScale.x, tempCarGo.transform.localScale.y, tempCarGo.transform.localScale.z);
            }
        }
        return tempScript;
    }
    /// <summary>
    /// Uses the given speed as it is, without the spread or the min and max clamp.
    /// </summary>
    public void SpawnScoreable(float speed) {
        if (!gm.debug) {
            GameObject tempCarGo = Instantiate(scoreables[Random.Range(0, scoreables.Length)]);
            tempCarGo.transform.position = GetRandPos();
            tempCarGo.GetComponent<ObstacleScript>().speed = speed;
            gm.scoreables.Add(tempCarGo);
            if (transform.position.x < 0) {
                tempCarGo.transform.localScale = new Vector3(-tempCarGo.transform.localScale.x, tempCarGo.transform.localScale.y, tempCarGo.transform.localScale.z);
            }
        }
    }
    public Vector2 GetRandPos() {
        // Needs at least two children. Children 0 and 1 are opposite corners of the area, and x
        // and y are each picked independently between them.
        Transform pos1 = transform.GetChild(0).transform;
        Transform pos2 = transform.GetChild(1).transform;
        return new Vector2(Random.Range(pos1.position.x, pos2.position.x), Random.Range(pos1.position.y, pos2.position.y));
    }
}
