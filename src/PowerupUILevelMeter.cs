/*
 * Fills a level meter block by block: each block is a child whose own first child is lit in turn,
 * with counter pointing at the next block.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerupUILevelMeter : MonoBehaviour
{

	public List<GameObject> blockGos;

	public GameObject buyBtn;
	public GameObject unlockBtn;

	private int counter;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void ActivateBlock()
	{
		// A block already lit stops the meter without advancing counter; ActivateOwned lights
		// block 0 and moves counter past it.
		if (counter < blockGos.Count && !transform.GetChild(counter).GetChild(0).gameObject.activeInHierarchy)
		{
			Debug.Log("Block Activated");
			transform.GetChild(counter).GetChild(0).gameObject.SetActive(true);
			counter++;
		}


	}
	public void ActivateOwned()
	{
		if (!transform.GetChild(0).GetChild(0).gameObject.activeInHierarchy)
		{
			transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
			counter++;
		}

	}
}
