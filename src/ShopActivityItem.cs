/*
 * Plain data record for one shop promotion: its kind, text keys, end time, amounts, rates and
 * display flags.
 */
using System.Collections.Generic;

public class ShopActivityItem  {
	//used for both packs and boxes and gems
	public string id;
	public int priority;
	public bool isShowTimer;

	/// <summary>
	/// The prompt dialog switches on these values, sending both gem kinds to the same panel.
	/// </summary>
	public enum EActivityItemType{BOX=1, GEM_ADD_NUM=2, GEM_REDUCE_PRI=3, GOLD=4, PACK=5}
	public EActivityItemType activityItemType;
	public string titleLOC;
	public string descLOC;

	public string endingTime;

	public string storeName = "Shop";

	public List<int> numList;
	public List<float> rateList;
	public int maxBuyCount;

	public bool isShowAtLogin = true;
	public bool isShowAtArena = true;
}
