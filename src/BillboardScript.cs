/*
 * Every two seconds, sets the sibling Animator's "num" parameter to a random value.
 */
using UnityEngine;

public class BillboardScript : MonoBehaviour {

   private float lastTime ;
   private int animNum;
   private Animator anim;

	// Use this for initialization
	void Start () {
      anim = GetComponent<Animator>();
	}
	
   void Update () {
      if (Time.timeSinceLevelLoad > lastTime+2)
      {
         lastTime = Time.timeSinceLevelLoad;
         // Integer Random.Range excludes its maximum, so values run 0 to 3.
         anim.SetInteger("num", Random.Range(0,4));
      }
	}
}
