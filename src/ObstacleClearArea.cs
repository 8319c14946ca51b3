using UnityEngine;

public class ObstacleClearArea : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Anything tagged Scoreable that enters this area is destroyed on contact.
        if(collision.CompareTag("Scoreable"))
        {
            Destroy(collision.gameObject);
        }
    }
}
