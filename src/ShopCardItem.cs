/*
 * Plain data holder pairing a ShopItem.EItemType with ids, a remaining purchase count and an end
 * time.
 */
using System;
using UnityEngine;

public class ShopCardItem
{
	public ShopItem.EItemType cardType;

	public string cardID;

	public string cardSaleID;

	public int leftPurchaseCount;

	public DateTime dtEnd;
}
