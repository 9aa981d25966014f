/*
 * Plain data holder for one shop offer: its item and cost kinds, amounts, current and old price,
 * buyer targeting flags and timer end. Only dropId computes anything.
 */
using System;
using UnityEngine;

public class ShopItem
{
	public enum ECostType
	{
		GOLD,
		GEM,
		DOLLAR
	}

	public enum EItemType
	{
		GOLD,
		BOX,
		GEM,
		DOBBLECARD,
		POWERCARD,
		ENERGY,
		PACKER
	}

	public string shopId = "Shop";

	public string id;

	public string stableid;

	public EItemType itemType;

	public int order;

	public int chapterID;

	public string name;

	public float promotionRate;

	public int num;

	public int promotionNum;

	public string icon;

	public ECostType costType;

	public float costNum;

	public float oldCostNum;

	public string costIcon;

	public int minDropGold;

	public int maxDropGold;

	public bool isForBuyer;

	public bool isForNonBuyer;

	public bool isShowTimer;

	public DateTime dtEnd;

	public bool isActivity;

	public string ActivityId;

	public int effectTime;

	/// <summary>
	/// GOLD yields "SC" and GEM yields "HC"; BOX is caught before the switch and returns null, as
	/// does every other type.
	/// </summary>
	public string dropId
	{
		get
		{
			if (itemType == EItemType.BOX)
			{
				return null;
			}
			switch (itemType)
			{
			case EItemType.GOLD:
				return "SC";
			case EItemType.GEM:
				return "HC";
			default:
				return null;
			}
		}
	}
}
