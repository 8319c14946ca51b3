/*
 * A player car moving along a lane. While isMoving is true it either ramps up from rest over
 * maxSpeedTime and then holds speed (UP lanes) or moves at full speed at once (DOWN lanes). While
 * isMoving is false it slows to a stop over brakeTime plus the current weather's brakeModifier.
 * The acceleration and brake coroutines are kept in fields, alongside flags, so each can cancel
 * the other. Leaving the y range of ±8 finishes the route, counts the car in the current run and
 * takes it off its lane's lists. Overlay sprites mirror the global shield and score multiplier
 * state, and a double-tap boost raises speed for a set time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleScript : MonoBehaviour {
    public bool gameEnd = false;
    public float speed;

    [SerializeField] float brakeTime;
    [SerializeField] List<AudioClip> audioList;
    [SerializeField] AudioClip coinSound;
    [SerializeField] AudioClip scoreClip;
    [SerializeField] GameObject shieldGo;
    [SerializeField] GameObject scoreFxGo;
    [SerializeField] GameObject boostFxGo;
    public float carMultiplier = 1;
    public float value = 1;
    [HideInInspector]
    public ObstacleScript.ColorEnum colorEnum;
    [HideInInspector]
    public LaneScript ls;
    [HideInInspector]
    public LaneScript.Direction direction;
    [SerializeField] float maxSpeedTime = 1;
    [HideInInspector]
    public bool isMoving = true;
    [HideInInspector]
    public bool isShielded = false;
    [HideInInspector]
    public SpriteRenderer carGraphic;

    SpriteRenderer sr;
    GameManager gm;
    WeatherManager wm;

    private IEnumerator brakeRoutine;
    private IEnumerator accelerationRoutine;
    private bool isBraking;
    private bool isAccelerating;
    private bool isMaxSpeed;
    private bool isActive = true;
    private float currentSpeed;
    private TutorialManager tm;
    AudioSource aud;
    private bool routeFinished;
    private bool isBoosted;

    // Start is called before the first frame update
    void Start() {
        // OnDestroy takes this off the static event again.
        GameManager.GameEnd += GameEnd;
        int randomInt = Random.Range(0, audioList.Count);
        aud = GetComponent<AudioSource>();
        wm = WeatherManager.instance;
        gm = GameManager.instance;
        tm = TutorialManager.instance;
        if (direction == LaneScript.Direction.DOWN) {
            // Cars on DOWN lanes turn their first child half a turn.
            transform.GetChild(0).transform.Rotate(new Vector3(0, 0, 180));
        }
        sr = GetComponentInChildren<SpriteRenderer>();

        if (gm.useColors) {
            // The int range excludes its upper bound, so the cast yields only the enum values
            // numbered 1 and 2, never 0.
            colorEnum = (ObstacleScript.ColorEnum)Random.Range(1, 3);
            switch (colorEnum) {
                case ObstacleScript.ColorEnum.NONE:
                    break;
                case ObstacleScript.ColorEnum.BLUE:
                    sr.color = Color.blue;
                    break;
                case ObstacleScript.ColorEnum.GREEN:
                    sr.color = Color.green;
                    break;
                default:
                    break;
            }
        }

        // A serialized reference takes priority. When it is unset, the child is looked up by name,
        // and this throws if no child has that name.
        scoreFxGo = scoreFxGo == null ? transform.Find("ScoreFx").gameObject : scoreFxGo;
        scoreFxGo.SetActive(false);

        boostFxGo = boostFxGo == null ? transform.Find("BoostFx").gameObject : boostFxGo;
        boostFxGo.GetComponent<ParticleSystem>().Stop();

        shieldGo = shieldGo == null ? transform.Find("Shield").gameObject : shieldGo;
        // A car spawned while the shield powerup is active starts out shielded.
        if (PowerUpManager.instance.shieldActive) {
            ShieldState(true);
        } else {
            ShieldState(false);
        }

        // If several children carry the Graphic tag, the last one found is kept.
        for (int i = 0; i < transform.childCount; i++) {
            if (transform.GetChild(i).CompareTag("Graphic")) {
                carGraphic = transform.GetChild(i).GetComponent<SpriteRenderer>();
            }
        }
    }

    // Update is called once per frame
    void Update() {
        // After RouteFinished clears isActive, the car still updates for as long as isMoving is
        // true.
        if (isActive || isMoving) {
            if (gm.GameRunning) {
                if (isMoving) {
                    MoveTowardsDirection();
                } else {
                    BrakeLogic();
                }

                // Outside y of ±8 the route ends once; routeFinished stops RouteFinished from
                // running again during the two seconds before destruction.
                if (transform.position.y > 8f || transform.position.y < -8f) {
                    if (!routeFinished) {
                        RouteFinished();
                    }
                }
                // Overlay alpha is copied from PowerUpManager.carAlpha every frame, so all cars
                // fade together.
                if (gm.scoreMultiplierActive) {
                    scoreFxGo.SetActive(true);
                    SpriteRenderer scoreFxSprite = scoreFxGo.GetComponent<SpriteRenderer>();
                    var tempColor = scoreFxSprite.color;
                    tempColor.a = PowerUpManager.instance.carAlpha;
                    scoreFxSprite.color = tempColor;
                } else {
                    scoreFxGo.SetActive(false);
                }
                if (shieldGo.activeInHierarchy) {
                    SpriteRenderer shieldGoSprite = shieldGo.GetComponent<SpriteRenderer>();
                    var tempColor = shieldGoSprite.color;
                    tempColor.a = PowerUpManager.instance.carAlpha;
                    shieldGoSprite.color = tempColor;
                }
            }
        }
    }
    public void RouteFinished() {
        transform.Translate(Vector2.up * Time.deltaTime * 2);
        // Called from Update and from ScoreAreaScript; each finished car adds one to the run's car
        // count.
        gm.currentRun.totalCarsThisRun++;
        aud.volume = 1;
        aud.clip = scoreClip;
        aud.Play();
        ls.vehicleList.Remove(this);
        ls.carsInsideTrigger.Remove(this);
        isActive = false;
        routeFinished = true;
        // The object lives two more seconds so the score clip can play; OnDestroy then removes it
        // from the lane lists once more.
        Destroy(gameObject, 2);
    }
    void MoveTowardsDirection() {
        isBraking = false;
        // Moving again cancels any brake in progress.
        if (brakeRoutine != null) {
            StopCoroutine(brakeRoutine);
            brakeRoutine = null;
        }
        switch (direction) {
            case LaneScript.Direction.UP:
                // The first frame on an UP lane starts Accelerate, which moves the car by itself.
                // Until it sets isMaxSpeed this branch does not translate, so the car is never
                // moved twice in one frame.
                if (accelerationRoutine == null && !isAccelerating) {
                    currentSpeed = speed;
                    accelerationRoutine = Accelerate();
                    StartCoroutine(accelerationRoutine);
                } else {
                    if (isMaxSpeed) {
                        currentSpeed = speed;
                        transform.Translate(Vector2.up * Time.deltaTime * speed);
                    }
                }
                break;
            case LaneScript.Direction.DOWN:
                // DOWN lanes skip acceleration and move at full speed from the first frame.
                currentSpeed = speed;
                transform.Translate(Vector2.down * Time.deltaTime * speed);
                break;
        }
    }
    IEnumerator Accelerate() {
        AudioSource aud = GetComponent<AudioSource>();

        isMaxSpeed = false;
        isBraking = false;
        if (brakeRoutine != null) {
            StopCoroutine(brakeRoutine);
            brakeRoutine = null;
        }
        isAccelerating = true;
        for (float t = 0; t < maxSpeedTime; t += Time.deltaTime) {
            // Frames while the game is not running still advance t, so a pause can use up the
            // ramp.
            if (gm.GameRunning) {
                // With speed 6 and maxSpeedTime 1, at t = 0.5 the car moves at 3 units per second
                // and the engine volume is 0.5.
                currentSpeed = Mathf.Lerp(0, speed, t / maxSpeedTime);
                switch (direction) {
                    case LaneScript.Direction.UP:
                        transform.Translate(Vector2.up * Mathf.Lerp(0, speed, t / maxSpeedTime) * Time.deltaTime);
                        break;
                    case LaneScript.Direction.DOWN:
                        transform.Translate(Vector2.down * Mathf.Lerp(0, speed, t / maxSpeedTime) * Time.deltaTime);
                        break;
                }

                aud.volume = t / maxSpeedTime;
            }
            yield return 0;
        }

        // isMaxSpeed hands movement back to MoveTowardsDirection. accelerationRoutine stays set,
        // so a new ramp starts only after braking has cleared it.
        currentSpeed = speed;
        isMaxSpeed = true;
    }
    void BrakeLogic() {
        // The brake starts once. When it ends, brakeRoutine and isBraking stay set, so a stopped
        // car stays stopped until MoveTowardsDirection clears them.
        if (brakeRoutine == null && !isBraking) {

            brakeRoutine = BrakeCoroutine();
            StartCoroutine(brakeRoutine);
        }
    }

    public IEnumerator BrakeCoroutine() {
        AudioSource aud = GetComponent<AudioSource>();
        float audVol = aud.volume;
        isMaxSpeed = false;
        isAccelerating = false;
        if (accelerationRoutine != null) {
            StopCoroutine(accelerationRoutine);
            accelerationRoutine = null;
        }
        isBraking = true;

        float finalBrakeTime = brakeTime;
        // With brakeTime 1 and a weather brakeModifier of 0.5, the stop takes 1.5 seconds.
        finalBrakeTime += WeatherManager.instance.currentWeather.brakeModifier;
        // As in Accelerate, time still counts while the game is not running.
        for (float t = 0; t < finalBrakeTime; t += Time.deltaTime) {
            if (gm.GameRunning) {
                switch (direction) {
                    case LaneScript.Direction.UP:
                        // Speed eases from currentSpeed, the speed when braking began, down to 0.
                        transform.Translate(Vector2.up * Mathf.Lerp(currentSpeed, 0, t / finalBrakeTime) * Time.deltaTime);
                        break;
                    case LaneScript.Direction.DOWN:
                        transform.Translate(Vector2.down * Mathf.Lerp(currentSpeed, 0, t / finalBrakeTime) * Time.deltaTime);
                        break;
                }

                // Volume falls from where it was to 0 as the car slows.
                aud.volume = Mathf.Lerp(audVol, 0, t / finalBrakeTime);

            }
            yield return 0;
        }

        isMaxSpeed = false;
    }

    void OnDestroy() {
        if (tm == null) {
            tm = TutorialManager.instance;
        }
        StopAllCoroutines();
        GameManager.GameEnd -= GameEnd;
        // ls must have been assigned before the car is destroyed, because it is read here without
        // a null check.
        if (ls.vehicleList.Contains(this)) {
            ls.vehicleList.Remove(this);
        }
        ls.carsInsideTrigger.Remove(this);
    }

    public void ShieldState(bool state) {
        isShielded = state;
        // Can be called before Start has filled shieldGo, so the child is looked up here as well.
        if (!shieldGo) {
            shieldGo = transform.Find("Shield").gameObject;
        }
        shieldGo.SetActive(state);
    }
    public void DoubleTapBoost() {
        // A car that is already boosted keeps the boost it has.
        if (!isBoosted) {
            StartCoroutine(Boost());
        }
    }

    IEnumerator Boost() {
        isBoosted = true;
        boostFxGo.GetComponent<ParticleSystem>().Play();
        Debug.Log("Boosting Car");
        tm.hasBoosted = true;
        float tempSpeed = speed;
        float maxSpeedTemp = maxSpeedTime;
        // With maxSpeedTime at 0, any ramp started during the boost ends at once. With speed 5 and
        // doubletapMultiplier 2, the car moves at 10 until the wait ends.
        maxSpeedTime = 0;
        speed *= gm.doubletapMultiplier;
        yield return new WaitForSeconds(gm.doubleTapDurations);
        // The saved values are restored, so any change to speed or maxSpeedTime made during the
        // boost is overwritten.
        speed = tempSpeed;
        boostFxGo.GetComponent<ParticleSystem>().Stop();
        maxSpeedTime = maxSpeedTemp;
        isBoosted = false;
    }
    void GameEnd() {
        // The GameEnd trigger is set only if the game is still running when the event is raised
        // and the car has an Animator.
        if (gm.GameRunning) {
            Animator an = GetComponent<Animator>();
            if (an) {
                an.SetTrigger("GameEnd");
            }
        }
    }
}
