using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashSceenScript : MonoBehaviour {
    [SerializeField] float delay;
    [SerializeField] float duration;
    Image img;
    // Start is called before the first frame update
    void Start() {
        img = GetComponent<Image>();
        // The scene change uses a fixed 0.5 s; delay and duration are not read.
        Invoke("OpenGameScene", 0.5f);
    }

    // Update is called once per frame
    void Update() {
    }

    void OpenGameScene() {
        SceneManager.LoadScene(1);
    }
}
