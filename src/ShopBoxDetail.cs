/*
 * Plain data holder with string ids, a chapter number, gold bounds and an icon.
 */
using UnityEngine;

public class ShopBoxDetail
{
	public string id = string.Empty;

	public int chapterId;

	public string boxId = string.Empty;

	public int minGold;

	public int maxGold;

	public string icon = string.Empty;
}
