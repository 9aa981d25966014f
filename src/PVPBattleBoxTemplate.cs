/*
 * Plain data classes for PVP boxes and arenas, where every field is public and starts with a
 * value, and none of the three classes has methods or logic.
 */
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class PVPBattleBoxTemplate
{
	public int	    index = -1;
	public float	cd = -1;
	public string	boxID = string.Empty;
	public string	name = string.Empty;
};

public class PVPArenaBoxInfo
{
	public int arenaId = 1;
	public string icon = string.Empty;
	public string name = string.Empty;
	public string itemId = string.Empty;
	public int itemCount = 0;
	public int cost = 0;
}

public class PVPArenaInfo
{
	public int arenaId = 1;
	public string name = string.Empty;
	public string titleName = string.Empty;
	public int duelPoint;
	public int boxCooldownTime = 0;
	public List<string> unLockItemIDs = new List<string>();
	/// <summary>
	/// Both battle ID arrays start as null, unlike the list and dictionary, so code indexing them
	/// needs a null check first.
	/// </summary>
	public int[] comboBattleID = default(int[]);
	public int[] classicBattleID = default(int[]);
	public Dictionary<string, float> symbolWeights = new Dictionary<string, float>();
	public float preArenaChange = 0;
	public float nextArenaChange = 0;
};
