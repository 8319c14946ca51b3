/*
 * A trigger zone: when a Car-tagged collider enters, it gives GameManager the car's value, box
 * collider height and speed with a factor of 1, then finishes that car's route; such colliders
 * need a VehicleScript and a BoxCollider2D.
 */
using UnityEngine;

public class ScoreAreaScript : MonoBehaviour {
    GameManager gm;
    void Start() {
        gm = GameManager.instance;
    }

    // Update is called once per frame
    void Update() {
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Car")) {
            GameManager.instance.AddScore(collision.GetComponent<VehicleScript>().value, collision.GetComponent<BoxCollider2D>().size.y, collision.GetComponent<VehicleScript>().speed, 1f);
            collision.GetComponent<VehicleScript>().RouteFinished();
        }
    }
}
