/*
 * A scene singleton that picks a random weather from weatherSettings on each GameManager.GameStart
 * and then picks again every weatherDuration seconds. A change fades out the sprites directly
 * under the old weather's object and fades in those under the new one over weatherSwitchSpeed
 * seconds. Drawing the same weather again changes nothing but restarts the countdown. Other code
 * reads currentWeather, for example VehicleScript for its brake time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherManager : MonoBehaviour {
    public static WeatherManager instance;
    public WeatherModifier currentWeather;
    public float weatherDuration;
    public float weatherSwitchSpeed;
    public List<WeatherModifier> weatherSettings;
    public IEnumerator counter;
    public enum Weather {
        DAY,
        NIGHT,
        SNOW,
        RAIN,
        FOG,
        SUNNY
    }
    void Awake() {
        if (instance == null) {
            instance = this;

        } else {
            Debug.Log("Found 2 weather managers, Destoryed one at : " + gameObject.name);
            // Destroy(this) removes only the duplicate component, not its GameObject.
            Destroy(this);
        }
    }
    private void OnEnable() {
        // The subscription is tied to the enabled state, so a disabled manager does not react to
        // game start.
        GameManager.GameStart += RandomWeather;
    }
    private void OnDisable() {
        GameManager.GameStart -= RandomWeather;
    }
    // Update is called once per frame
    void Update() {

    }
    public void RandomWeather() {
        int rnd = Random.Range(0, weatherSettings.Count);
        // Weathers are compared by their enum name, so two settings entries sharing a name count
        // as the same weather.
        if (weatherSettings[rnd].name != currentWeather.name) {
            if (currentWeather.weatherGo != null) {
                for (int i = 0; i < currentWeather.weatherGo.transform.childCount; i++) {
                    GameObject tempGo = currentWeather.weatherGo.transform.GetChild(i).gameObject;
                    if (tempGo.GetComponent<SpriteRenderer>()) {
                        StartCoroutine(HideGraphics(tempGo.GetComponent<SpriteRenderer>()));
                    }
                }
            }

            currentWeather = weatherSettings[rnd];

            // The new weather's weatherGo must be set, since it is read here without the null
            // check used for the old one.
            for (int i = 0; i < currentWeather.weatherGo.transform.childCount; i++) {
                GameObject tempGo = currentWeather.weatherGo.transform.GetChild(i).gameObject;
                if (tempGo.GetComponent<SpriteRenderer>()) {
                    StartCoroutine(ShowGraphics(tempGo.GetComponent<SpriteRenderer>()));
                }
            }
        }
        // Stopping the previous counter keeps only one countdown pending, whether this call came
        // from GameStart or from CountToWeather.
        if (counter != null) {
            StopCoroutine(counter);
        }
        counter = CountToWeather();
        StartCoroutine(counter);
    }
    /// <summary>
    /// Fades the alpha from 0 to 1 over weatherSwitchSpeed, and ends on 1.
    /// </summary>
    IEnumerator ShowGraphics(SpriteRenderer sr) {
        for (float t = 0; t < weatherSwitchSpeed; t += Time.deltaTime) {
            Color col = sr.color;
            col.a = Mathf.Lerp(0, 1, t / weatherSwitchSpeed);
            sr.color = col;
            yield return null;
        }
        Color shown = sr.color;
        shown.a = 1;
        sr.color = shown;
    }
    /// <summary>
    /// Mirrors ShowGraphics, fading alpha from 1 to 0 and ending on 0.
    /// </summary>
    IEnumerator HideGraphics(SpriteRenderer sr) {
        for (float t = 0; t < weatherSwitchSpeed; t += Time.deltaTime) {
            Color col = sr.color;
            col.a = Mathf.Lerp(1, 0, t / weatherSwitchSpeed);
            sr.color = col;
            yield return null;
        }
        Color hidden = sr.color;
        hidden.a = 0;
        sr.color = hidden;
    }


    public IEnumerator CountToWeather() {
        yield return new WaitForSeconds(weatherDuration);
        // This call starts a fresh CountToWeather, so the cycle repeats for as long as the
        // coroutine can run.
        RandomWeather();
    }
    public void EndGame() {

    }
}
