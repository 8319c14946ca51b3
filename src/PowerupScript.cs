/*
 * A pickup looks up its lifetime from PowerUpManager on Start, using a fixed id for each powerup
 * kind, and schedules its own destruction after that time. It also starts a coroutine that draws a
 * radial countdown image under UiManager's transform, placed at the pickup's screen position. When
 * any trigger collider enters, a temporary object plays the pickup sound if one is set. Only a
 * collider tagged Car that also has a VehicleScript applies the effect through PowerUpManager and
 * destroys the pickup at once. OnDestroy removes the timer image, so it goes away whether the
 * pickup expires or is collected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class PowerupScript : MonoBehaviour {
    public Powerup powerupType;
    public GameObject textPrefab;
    private float timeAlive;
    [SerializeField] Sprite timerSpriteSource;
    [SerializeField] AudioClip pickupSound;

    public int coinValue = 1;
    int randomInt;
    GameObject textInstance;

    private Image timerSprite;
    private GameObject timerGo;
    private PowerUpManager pm;
    public AudioSource aud;

    public enum Powerup {
        SHIELD,
        SPARETIRE,
        SCOREMULTIPLIER2X,
        COIN1X,
    }

    /// <summary>
    /// Lifetime comes from the manager by id.
    /// </summary>
    void Start() {
        aud = GetComponent<AudioSource>();
        pm = PowerUpManager.instance;

        switch (powerupType) {
            case Powerup.SHIELD:
                timeAlive = pm.GetDurationById(1);
                break;
            case Powerup.SPARETIRE:
                timeAlive = pm.GetDurationById(2);
                break;
            case Powerup.SCOREMULTIPLIER2X:
                timeAlive = pm.GetDurationById(3);
                randomInt = Random.Range(1, 3);
                break;
            case Powerup.COIN1X:
                timeAlive = pm.GetDurationById(4);
                break;
        }
        StartCoroutine(StartTimer());
        // The delay is the timeAlive just read, so a duration of 4 removes the pickup four seconds
        // after Start, which then runs OnDestroy and removes the timer image.
        Destroy(this.gameObject, timeAlive);
    }
    public IEnumerator StartTimer() {
        timerGo = new GameObject();
        // Passing false keeps the new object's local values instead of keeping its world position;
        // the position is overwritten from the camera projection below anyway.
        timerGo.transform.SetParent(UiManager.instance.transform, false);

        timerGo.name = "timerGoForpowerup";
        timerGo.AddComponent<RectTransform>();
        Image timerImage = timerGo.AddComponent<Image>();
        timerImage.sprite = timerSpriteSource;
        timerImage.type = Image.Type.Filled;
        timerImage.fillMethod = Image.FillMethod.Radial360;
        timerImage.fillOrigin = (int)Image.Origin360.Top;
        timerImage.fillAmount = 1;
        timerImage.fillClockwise = true;

        // The image is placed once from the pickup's world position and does not follow the pickup
        // if it moves.
        timerGo.GetComponent<RectTransform>().position = Camera.main.WorldToScreenPoint(gameObject.transform.position);
        for (float t = 0; t < timeAlive; t += Time.deltaTime) {
            // The ring empties from 1 toward 0: with timeAlive 4, at t = 1 it is three quarters
            // full. If timeAlive is 0 the loop body never runs and the ring stays full.
            timerImage.fillAmount = (timeAlive - t) / timeAlive;
            yield return null;
        }
    }
    void OnTriggerEnter2D(Collider2D collision) {
        // The sound plays on a separate object so it can outlast this pickup, and it plays for any
        // trigger collider, before the Car tag is checked.
        if (pickupSound != null) {
            GameObject tempGo = new GameObject();
            tempGo.name = "poweruppickupSound";
            tempGo.AddComponent<AudioSource>();
            AudioSource aud = tempGo.GetComponent<AudioSource>();
            aud.clip = pickupSound;
            aud.Play();

            if (powerupType == Powerup.COIN1X) {
                // Coin pickups play at 0.3 volume; changing volume after Play still affects the
                // playing source.
                aud.volume = 0.3f;
            }

            // The helper is given the clip length as its delay.
            tempGo.AddComponent<DestroySelf>().DestroySelfDelay(pickupSound.length);
        }

        if (collision.CompareTag("Car")) {
            if (collision.GetComponent<VehicleScript>()) {
                switch (powerupType) {
                    case Powerup.SHIELD:
                        PowerUpManager.instance.CarShielding(true);
                        break;
                    case Powerup.SPARETIRE:
                        PowerUpManager.instance.AddSpareTire();
                        break;
                    case Powerup.SCOREMULTIPLIER2X:
                        PowerUpManager.instance.ActivateScoreMultiplier();
                        break;
                    case Powerup.COIN1X:
                        PowerUpManager.instance.AddCoins(coinValue);
                        break;
                }
                Destroy(this.gameObject);
            }
        }
    }
    /// <summary>
    /// The timer image is parented under the UI rather than under this pickup, so it has to be
    /// destroyed here explicitly or it would stay on screen.
    /// </summary>
    void OnDestroy() {
        if (timerGo) {
            Destroy(timerGo);
        }
        StopAllCoroutines();
        if (textInstance) {
            Destroy(textInstance);
        }
    }
}
