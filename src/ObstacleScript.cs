/*
 * Moves an obstacle sideways across the lanes after a start delay and reports car hits to
 * GameManager. Start picks the travel direction from the spawn side, picks a colour when colours
 * are enabled and finds the graphic child. While the obstacle is off screen, Update keeps a
 * pulsing edge pointer on the UI canvas at its height. Once it comes on screen or the game stops,
 * the pointer is destroyed and a random clip plays once. A shield skips every hit; with colours
 * on, only a car of a different colour counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObstacleScript : MonoBehaviour
{
    /// <summary>
    /// Obstacles only ever get BLUE or GREEN because Random.Range(1, 3) returns 1 or 2.
    /// </summary>
    public enum ColorEnum { NONE, BLUE, GREEN}

    public ColorEnum color;
    public GameManager gm;

    public GameObject particle;

    /// <summary>
    /// Seconds before the obstacle starts moving; FinishDelay sets delayBool after it.
    /// </summary>
    public float delay;
    public float speed = 1;
    public float value = 1;

    public GameObject pointer;

    [HideInInspector] public SpriteRenderer graphic;
    public bool rightSide;

    [SerializeField] List<AudioClip> audioList;

    bool delayBool;

    SpriteRenderer sr;

    private GameObject pointerInstance;
    Canvas canvasRef;

    private float timeSinceSpawn;
    Vector2 direction;

    /// <summary>
    /// Set once the pointer has been shown and removed, so no second pointer is ever made.
    /// </summary>
    bool hadPointer;

    TutorialManager tm;

    // Start is called before the first frame update
    void Start()
    {
        // OnDestroy takes this off the static GameEnd event again.
        GameManager.GameEnd += GameEnd;
        rightSide = transform.position.x > 0;

        tm = TutorialManager.instance;

        sr = GetComponentInChildren<SpriteRenderer>();
        gm = GameManager.instance;

        if(gm.useColors)
        {
            color = (ColorEnum)Random.Range(1, 3);
            switch (color)
            {
                case ColorEnum.NONE:
                    break;
                case ColorEnum.BLUE:
                    sr.color = Color.blue;
                    break;
                case ColorEnum.GREEN:
                    sr.color = Color.green;
                    break;
                default:
                    break;
            }
        }


        // The obstacle always heads toward the opposite side: from x > 0 it goes left, otherwise
        // right.
        direction = transform.position.x > 0 ? Vector2.left : Vector2.right;
        Invoke("FinishDelay", delay);

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).CompareTag("Graphic"))
            {
                // If several children carry the Graphic tag, the last one found wins.
                graphic = transform.GetChild(i).GetComponent<SpriteRenderer>();
            }
        }
    }

    void FinishDelay()
    {
        delayBool = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (gm.GameRunning && delayBool)
        {
            transform.Translate(direction * Time.deltaTime * speed);
        }

        PointerLogic();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Car") && collision.GetComponent<VehicleScript>())
        {
            UiManager.instance.DebugMsg("Collision Detected");
            if (PowerUpManager.instance.shieldActive)
                return;
            if (gm.useColors)
            {
                // Matching colours pass through, and this branch spawns no explosion.
                if (collision.GetComponent<VehicleScript>().colorEnum != color)
                {
                    gm.CollisionDetected(gameObject, collision.gameObject);
                }
            }
            else
            {
                //Spawn Particle and delete it
                GameObject particle = Instantiate(gm.collisionExplosionGo);
                // The explosion appears midway between car and obstacle and is destroyed after 2
                // s.
                particle.transform.position = (collision.gameObject.transform.position + gameObject.transform.position) / 2;
                Destroy(particle, 2f);
                gm.CollisionDetected(gameObject, collision.gameObject);
            }
        }
    }

    void PointerLogic()
    {
        if (hadPointer)
            return;

        if (!canvasRef)
        {
            canvasRef = FindObjectOfType<UiManager>().GetComponent<Canvas>();
        }

        // The screen counts as 0 up to twice the canvas's anchored x. When on screen, or when no
        // game runs, the pointer is removed.
        if ((Camera.main.WorldToScreenPoint(gameObject.transform.position).x > 0 &&
            Camera.main.WorldToScreenPoint(gameObject.transform.position).x < canvasRef.GetComponent<RectTransform>().anchoredPosition.x * 2)
            || !gm.GameRunning)
        {
            if(pointerInstance)
            {
                // The sound plays only when a pointer existed, so an obstacle that spawns already
                // on screen stays silent.
                PlayMainSound();
                hadPointer = true;
                Destroy(pointerInstance);
            }
            return;
        }
        

        timeSinceSpawn += Time.deltaTime;

        if (!pointerInstance && !hadPointer)
        {
            pointerInstance = Instantiate(pointer, canvasRef.transform);
        }

        RectTransform t = pointerInstance.GetComponent<RectTransform>();
        t.position = Camera.main.WorldToScreenPoint(new Vector3(0, gameObject.transform.position.y, 0));
        Vector3 tempPos = t.position;

        // The pointer sits 50 px in from the edge the obstacle approaches from, flipped to face
        // right when the obstacle comes from the left.
        tempPos.x = direction == Vector2.left ? canvasRef.GetComponent<RectTransform>().anchoredPosition.x * 2 - 50 : 50;
        if (direction == Vector2.right)
        {
            t.localScale = new Vector3(-1, 1, 1);
        }

        t.position = tempPos;

        Image i = pointerInstance.GetComponent<Image>();
        Color c = i.color;
        float distance = Vector3.Distance(Camera.main.ScreenToWorldPoint(t.position), gameObject.transform.position); 
        // Alpha swings between 0.4 and 1.4 and pulses faster with distance, e.g. at distance 2 the
        // phase is time × 8.
        c.a = (Mathf.Sin(timeSinceSpawn * (distance * 2) * 2) + 1) / 2 + 0.4f;
        i.color = c;
    }

    private void OnDestroy()
    {
        GameManager.GameEnd -= GameEnd;
        if(pointerInstance)
        {
            Destroy(pointerInstance);
        }
    }

    // Game End logic
    void GameEnd()
    {
        if (gm.GameRunning)
        {
            Animator a = GetComponent<Animator>();
            if (a)
            {
                a.SetTrigger("GameEnd");
            }
        }
    }

    void PlayMainSound()
    {
        AudioSource aud = GetComponent<AudioSource>();
        // audioList must hold at least one clip.
        aud.clip = audioList[Random.Range(0, audioList.Count)];
        aud.Play();
    }
}
