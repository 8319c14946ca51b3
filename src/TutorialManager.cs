/*
 * Runs a step-by-step in-game tutorial and a separate slide tutorial, and keeps progress flags in
 * PlayerPrefs. HandleTutorial replaces any running step coroutine. Most steps call SlowGame and
 * show an overlay, and TutorialSlow then waits for a click, a hold or a boost before it restores
 * time, hides the overlays and starts the next step chosen by currentTut. Steps 2, 4 and 8 also
 * queue a step through NextWhenCarLeft once their lesson car leaves its lane. Update records
 * whether the mouse button is held, which step 8 reads, and the main menu shop button shows only
 * once isDone is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{

    public static TutorialManager instance;

    public bool partOneDone;
    public bool partTwoDone;

    public bool isDone;
    public bool inputAllowed;

    public GameObject worldOverlay;

    public List<GameObject> overlays;

    public int currentTut = 0;

    public List<GameObject> roadArrows;

    public GameObject shopShieldOverlay;
    public bool didBuyPowerup;
    public LoseScreenScript ls;

    public GameObject mainMenuShopBtn;
    public bool shopTutDone = true;


    public bool slideTutorialDone;

    public List<GameObject> tutorialSlides;




    GameManager gm;

    IEnumerator slowTimeRoutine;
    IEnumerator tutorialRoutine;

    bool hasClicked;

    [HideInInspector]
    public bool hasBoosted;
    [HideInInspector]
    public bool retryOverlay;
    void Awake()
    {
        if (instance == null) instance = this;
        else
        {
            Debug.Log("2 Instances of Tutorial Manager Exists Deleting the one on :" + gameObject.name);
            Destroy(this);
        }
    }

    private void Start()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so on a first launch every flag starts
        // false.
        slideTutorialDone = PlayerPrefs.GetInt("TutorialSlides") != 0;
        gm = GameManager.instance;
        isDone = PlayerPrefs.GetInt("Tutorial") != 0;
        partOneDone = PlayerPrefs.GetInt("TutorialPart1") != 0;
        partTwoDone = PlayerPrefs.GetInt("TutorialPart2") != 0;
        shopTutDone = PlayerPrefs.GetInt("ShopTutorial") != 0;
        // Finishing part one also counts as the shop tutorial being done.
        shopTutDone = shopTutDone || partOneDone;
        // The handlers are subscribed here to match their removal in OnDestroy, and the immediate
        // call sets the button for the saved state.
        GameManager.GameStart += HandleShopBtn;
        GameManager.GameEnd += HandleShopBtn;
        HandleShopBtn();
    }

    /// <summary>
    /// The game events are static and outlive this component, so its handlers are taken off.
    /// </summary>
    void OnDestroy()
    {
        GameManager.GameStart -= HandleShopBtn;
        GameManager.GameEnd -= HandleShopBtn;
    }

    void HandleShopBtn()
    {
        mainMenuShopBtn.SetActive(isDone);
    }
    void Update()
    {
        if (isDone == false)
        {
            // GetMouseButton is true on every frame the button is held, not only on the frame it
            // goes down.
            if (Input.GetMouseButton(0))
            {
                fingerIsDown = true;
            }
            else
            {
                fingerIsDown = false;
            }


        }
    }
    public void StartTutorial()
    {
        gm.StartTutorial();
    }
    /// <summary>
    /// With reset true, every overlay is hidden and only index num is shown; with reset false, the
    /// others keep their state. A num outside the list shows nothing, so ActivateOverlay(-1) just
    /// hides all of them.
    /// </summary>
    public void ActivateOverlay(int num, bool reset = true)
    {
        for (int i = 0; i < overlays.Count; i++)
        {
            if (reset == true)
            {
                overlays[i].SetActive(false);

            }
            if (num == i)
            {
                overlays[i].SetActive(true);
            }
        }
    }

    public void HandleTutorial(int num)
    {
        // Only the step coroutine is stopped here, because NextWhenCarLeft and TutorialSlow run as
        // separate coroutines and keep going.
        if (tutorialRoutine != null)

        {


            StopCoroutine(tutorialRoutine);
        }
        tutorialRoutine = HandleTutorialRoutine(num);
        StartCoroutine(tutorialRoutine);
    }
    IEnumerator HandleTutorialRoutine(int num)
    {
        // This is cleared for every step, so the step 2 wait in TutorialSlow needs a boost made
        // after the step starts.
        hasBoosted = false;
        currentTut = num;
        switch (num)
        {
            case 0:
                yield return new WaitForSeconds(3f);
                inputAllowed = true;
                ActivateOverlay(0);
                SlowGame();
                worldOverlay.SetActive(true);

                break;

            case 1:


                SlowGame();
                worldOverlay.SetActive(true);
                ActivateOverlay(1);


                break;

            case 2:
                gm.lanes[2].ForceCarSpawn();
                // Takes the last entry of the lane's list as the car that was just forced to
                // spawn.
                VehicleScript boostCar = gm.lanes[2].vehicleList[gm.lanes[2].vehicleList.Count - 1];
                boostCar.speed = 2.2f;

                // Uses the second spawner, so spawnerList needs at least two entries; the drone is
                // lifted to height 2.3 and sent with no delay.
                ObstacleScript droneScript = gm.spawnManager.spawnerList[1].SpawnScoreableReturn();
                droneScript.transform.position = new Vector3(droneScript.transform.position.x, 2.3f, droneScript.transform.position.z);
                droneScript.speed = 1.2f;
                droneScript.delay = 0f;

                yield return new WaitForSeconds(3f);
                inputAllowed = true;
                // Sorting order 46 draws the boost car and the drone above the road arrows, which
                // are set to 45 below.
                droneScript.graphic.sortingOrder = 46;
                boostCar.carGraphic.sortingOrder = 46;

                SlowGame();
                ActivateOverlay(2);
                worldOverlay.SetActive(true);


                foreach (GameObject g in roadArrows)
                {
                    g.GetComponent<SpriteRenderer>().sortingOrder = 45;
                }
                StartCoroutine(NextWhenCarLeft(gm.lanes[2], boostCar, 3));

                break;

            case 3:
                foreach (GameObject g in roadArrows)
                {
                    g.GetComponent<SpriteRenderer>().sortingOrder = 45;
                }
                SlowGame();
                worldOverlay.SetActive(true);
                ActivateOverlay(3);



                break;

            case 4:
                gm.lanes[0].ForceCarSpawn();
                VehicleScript carScript = gm.lanes[0].vehicleList[gm.lanes[0].vehicleList.Count - 1];
                carScript.speed = 2.5f;
                yield return new WaitForSeconds(1f);
                PowerupScript pu = PowerUpManager.instance.SpawnPowerup(PowerupScript.Powerup.COIN1X, new Vector3(carScript.transform.position.x, carScript.transform.position.y + 7f, carScript.transform.position.z));
                pu.coinValue = 10;


                yield return new WaitForSeconds(2f);

                SlowGame();
                worldOverlay.SetActive(true);
                ActivateOverlay(4);

                // Part one is saved here, so on a later launch the check in Start also marks the
                // shop tutorial done.
                partOneDone = true;
                PlayerPrefs.SetInt("TutorialPart1", 1);
                PlayerPrefs.Save();
                StartCoroutine(NextWhenCarLeft(gm.lanes[0], carScript, 5));
                break;

            case 5:
                SlowGame();
                worldOverlay.SetActive(true);
                ActivateOverlay(5);
                // Cleared so that the shop tutorial counts as pending until step 7 or
                // FinishTutorial sets it again.
                shopTutDone = false;



                break;
            case 6:
                gm.canContiniue = false;
                Debug.Log("HERE !");
                SlowGame();
                ActivateOverlay(6);
                worldOverlay.SetActive(true);
                ls.tutOverlay.SetActive(true);
                if (ls.tutOverlay.activeInHierarchy) Debug.Log("Is Active in hieratchy");
                else if (ls.tutOverlay.activeInHierarchy == false) Debug.Log("Is InActive in hieratchy");

                break;

            case 7:
                yield return new WaitForEndOfFrame();

                Transform shopContainer = UiManager.instance.shopContainer.transform;
                worldOverlay.SetActive(true);
                shopShieldOverlay.SetActive(true);
                // The shield overlay becomes the container's last child, and then the container's
                // first child is moved after it; later UI siblings draw on top, so that child
                // shows above the shield.
                shopShieldOverlay.transform.SetParent(shopContainer);
                shopShieldOverlay.transform.SetSiblingIndex(shopContainer.childCount - 1);
                shopContainer.GetChild(0).transform.SetSiblingIndex(shopContainer.childCount - 1);
                // Polls once per frame until didBuyPowerup is set from outside this method.
                while (didBuyPowerup == false)
                {
                    yield return 0;
                }

                yield return new WaitForEndOfFrame();
                shopTutDone = true;
                ls.continiueBtn.SetActive(false);
                worldOverlay.SetActive(false);
                shopShieldOverlay.SetActive(false);
                FinishTutorial();

                break;
            case 8:

                VehicleScript holdCar = gm.lanes[1].vehicleList[0];
                float tempSpeed = holdCar.speed;

                float timer = 0f;
                // Time.deltaTime is 0 while timeScale is 0, so the timer only advances while the
                // button is held, and the player must hold for about one scaled second in total.
                while (timer < 1f)
                {
                    Debug.Log("overlay1 Active : " + !overlays[0].transform.GetChild(0).gameObject.activeInHierarchy + "  FingerIsDown : " + fingerIsDown);
                    if (fingerIsDown == false)
                    {
                        // Releasing the button freezes time and stops the first car of lane 1, and
                        // holding it restores both.
                        Time.timeScale = 0f;

                        ActivateOverlay(0);
                        worldOverlay.SetActive(true);
                        gm.lanes[1].vehicleList[0].speed = 0f;
                    }
                    else if (fingerIsDown == true)
                    {
                        Time.timeScale = 1f;
                        gm.lanes[1].vehicleList[0].speed = tempSpeed;
                        worldOverlay.SetActive(false);

                    }

                    yield return null;
                    timer += Time.deltaTime;
                }

                gm.lanes[1].vehicleList[0].speed = tempSpeed;

                Time.timeScale = 1;
                // Resets currentTut, and step 1 then starts once the held car leaves lane 1.
                currentTut = 0;
                StartCoroutine(NextWhenCarLeft(gm.lanes[1], holdCar, 1));

                break;
        }
        yield return null;
    }

    /// <summary>
    /// Starts step next once the step's lesson car has driven off the road. A car that is destroyed
    /// instead, as when a new run clears the road, starts nothing.
    /// </summary>
    IEnumerator NextWhenCarLeft(LaneScript lane, VehicleScript lessonCar, int next)
    {
        while (lane.vehicleList.Contains(lessonCar))
        {
            yield return null;
        }
        if (lessonCar)
        {
            HandleTutorial(next);
        }
    }

    public void ResetTutorial()
    {
        // Clears all five flags in memory and in PlayerPrefs; a running step and the shop button
        // stay as they are until HandleShopBtn runs again.
        PlayerPrefs.SetInt("TutorialSlides", 0);
        slideTutorialDone = false;
        isDone = false;

        PlayerPrefs.SetInt("Tutorial", 0);
        shopTutDone = false;

        PlayerPrefs.SetInt("ShopTutorial", 0);
        partOneDone = false;

        PlayerPrefs.SetInt("TutorialPart1", 0);
        partTwoDone = false;

        PlayerPrefs.SetInt("TutorialPart2", 0);
        PlayerPrefs.Save();
    }


    public void SlowGame()
    {
        // A time scale of 0.05 runs the world at one twentieth of normal speed. Any earlier
        // TutorialSlow is stopped, so only one wait decides when time resumes.
        Time.timeScale = 0.05f;
        if (slowTimeRoutine != null) StopCoroutine(slowTimeRoutine);
        slowTimeRoutine = TutorialSlow();
        StartCoroutine(slowTimeRoutine);
    }

    bool fingerIsDown;

    IEnumerator TutorialSlow()
    {
        hasClicked = false;
        Time.timeScale = 0.05f;
        inputAllowed = true;
        if (currentTut != 2)
        {
            float t = 0f;

            // At timeScale 0.05, 0.1 scaled seconds take about 2 real seconds. Once a click is
            // seen, the loop stops yielding and keeps adding the same deltaTime until t reaches
            // 0.1 in that frame.
            while (t < 0.1f)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    hasClicked = true;
                }
                if (hasClicked == false)
                    yield return null;

                t += Time.deltaTime;
            }
            if (Input.GetMouseButtonDown(0))
            {

                hasClicked = true;
            }
            // Step 1 resumes right after the short wait, and every other step freezes time and
            // waits until the button is held.
            if (currentTut != 1)
            {
                Time.timeScale = 0f;

                while (Input.GetMouseButton(0) == false)
                {
                    if (Input.GetMouseButton(0))
                    {
                        hasClicked = true;
                    }
                    yield return 0;
                }
            }




        }
        else if (currentTut == 2)
        {
            float t = 0f;
            // Step 2 ignores clicks. It waits the same 0.1 scaled seconds, which is cut short once
            // hasBoosted is set, and then freezes time until a boost happens.
            while (t < 0.1f)
            {
                if (hasBoosted == false)
                {
                    yield return null;


                }

                t += Time.deltaTime;
            }
            Time.timeScale = 0f;

            while (hasBoosted == false)
            {
                yield return 0;
            }
        }

        // Every path restores full speed and hides the world overlay and all step overlays before
        // it picks the next step.
        worldOverlay.SetActive(false);
        Time.timeScale = 1f;

        for (int i = 0; i < overlays.Count; i++)
        {
            overlays[i].SetActive(false);
        }
        // Chains the steps: 0 runs the hold check in step 8, 1 moves on to 2, 3 moves on to 4, 5
        // starts the game, and 7 finishes the tutorial.
        if (currentTut == 0)
        {


            HandleTutorial(8);
        }
        else if (currentTut == 1)
        {
            HandleTutorial(2);
        }
        else if (currentTut == 2 || currentTut == 3)
        {
            // Steps 2 and 3 put the road arrows back to sorting order 1 after raising them to 45.
            foreach (GameObject g in roadArrows)
            {
                g.GetComponent<SpriteRenderer>().sortingOrder = 1;
            }
            if (currentTut == 3)
            {
                HandleTutorial(4);

            }

        }
        else if (currentTut == 5)
        {
            gm.StartGame();
        }
        else if (currentTut == 6)
        {


        }
        else if (currentTut == 7)
        {
            FinishTutorial();
        }
    }

    /// <summary>
    /// Sets every progress flag except the slide flag, saves them, and refreshes the shop button.
    /// </summary>
    public void FinishTutorial()
    {
        shopTutDone = true;
        PlayerPrefs.SetInt("ShopTutorial", 1);

        isDone = true;
        PlayerPrefs.SetInt("Tutorial", 1);

        partOneDone = true;
        PlayerPrefs.SetInt("TutorialPart1", 1);

        partTwoDone = true;
        PlayerPrefs.SetInt("TutorialPart2", 1);

        PlayerPrefs.Save();
        HandleShopBtn();
    }

    public void ShowTutorialSlides()
    {
        Debug.Log("Tutorial Started");
        // Time stays paused while the slides show. The slide flag is stored at once, so leaving
        // partway still counts as seen, and no Save is called here.
        Time.timeScale = 0;
        tutorialSlides[0].SetActive(true);
        slideTutorialDone = true;
        PlayerPrefs.SetInt("TutorialSlides", 1);
    }

    /// <summary>
    /// num is the slide to show next, and the slide before it is hidden. With three slides,
    /// NextSlide(3) hides slide 2 and restores timeScale to 1.
    /// </summary>
    public void NextSlide(int num)
    {
        if (num > 0)
            tutorialSlides[num - 1].SetActive(false);
        if (num < tutorialSlides.Count)
        {
            Debug.Log("Next Tutorial Slide");
            tutorialSlides[num].SetActive(true);
        }
        else
        {
            Time.timeScale = 1;
            tutorialSlides[num - 1].SetActive(false);
            Debug.Log("Tutorial Finished");
        }
    }


}
