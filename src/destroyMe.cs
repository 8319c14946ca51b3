using UnityEngine;

public class destroyMe : MonoBehaviour
{
    float timer = 0f;
    public float deathtimer = 10f;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Uses scaled time, so the countdown stops while Time.timeScale is 0.
        timer += Time.deltaTime;
        if(timer >= deathtimer)
        {
            Destroy(gameObject);
        }
    }
}
