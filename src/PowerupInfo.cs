/*
 * Serializable data for one powerup: display fields, cost, availability, current level, and
 * per-level upgrade cost, duration and probability.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerupInfo
{
	public string Title;
	public int id;
	public GameObject go;
	public Sprite UiSprite;
	public string description;
	public int initialCost;

	public bool available;
	public int lvl;
	public List<PowerupLevel> levelInfo;
}

[System.Serializable]
public class PowerupLevel
{
	public int nextLevelCost;
	public float duration;
	public float probability;
}
