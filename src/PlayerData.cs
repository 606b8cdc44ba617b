/*
 * Serializable save record held by GameController and written through SavePlayerData. The
 * constructor sets the first-run defaults: sound on, level 1, no purchase and no rating.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerData {
	public int version;
	public bool purchased;
	public bool rated;
	public bool bgm;
	public bool se;
	public int level;
	public int star;
	public int best;
	public List<int> catIDList;
	public PlayerData(){
		version = 1;
		purchased = false;
		rated = false;
		bgm = true;
		se = true;
		catIDList = new List<int>();
		level = 1;
		star = 0;
		best = 0;
	}
}
