/*
 * Data records for a purchasable shop pack and the items it grants; string fields default to empty
 * rather than null.
 */
using System.Collections.Generic;

public class ShopPackData {
	public string id = string.Empty;
	public string packId = string.Empty;
	public string xValue = string.Empty;
	public string tagLoc = string.Empty;
	public float multiplier;
	public ShopItem.ECostType costType = ShopItem.ECostType.DOLLAR;
	public int costNum;
	public string titleBg = string.Empty;
	public string contentBg = string.Empty;
	public List<PackItem> itemList = new List<PackItem>();
}

/// <summary>
/// One granted item; UIControlSpecialItem reads its type, name, icon and count to draw a row.
/// </summary>
public class PackItem {
	public ShopItem.EItemType type = ShopItem.EItemType.BOX;
	public int count;
	public string name = string.Empty;
	public string icon = string.Empty;
}
