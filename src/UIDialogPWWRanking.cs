/*
 * Shows the PWW ranking list, with one cell per loaded entry plus a separate cell for the current
 * user. Every enable clears the local entry list and starts InitProcess. InitProcess shows
 * loading, starts RankManager.InitPWWRankingData and waits each frame until dataState is
 * READY_TO_SHOW. It then copies up to RankManager.INITNUM entries, resizes the cells to match and
 * fills the own cell. Cells are children of the scroll content; existing children are reused in
 * order before new ones are cloned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDialogPWWRanking : MonoBehaviour {

	/// <summary>
	/// After RefreshRankList this list lines up index by index with the entries it was given.
	/// </summary>
	private List<UIControlDuelRankCell> _currRankingCellList = new List<UIControlDuelRankCell>();
	private List<UserMMRRankInfo>		_currMMRInfoList 	 = new List<UserMMRRankInfo>();

	[SerializeField]
	private UIControlDuelRankCell _ownrankCell;				    //본인 Rank 셀 Reference

	[SerializeField][Space(10)]
	private RectTransform		  mainContentRect;				//ScrollView의 Content Reference
	[SerializeField]
	private ScrollRect		  	  mainScrollRect;				//ScrollView의 Object Reference

	private void OnEnable()
	{
		ClearAll ();
		StartCoroutine (InitProcess ());
	}

	void Start () {}

	void Update () {}

	private void ClearAll()
	{	
		// Only the copied entries are cleared; the cells stay and are matched to the new data by
		// RefreshRankList.
		_currMMRInfoList.Clear ();
	}

	private IEnumerator InitProcess()
	{
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress("Get Ranking data");
		StartCoroutine (MonoSingleton<RankManager>.instance.InitPWWRankingData());

		// The wait has no timeout; if the state never reaches READY_TO_SHOW, the loading screen
		// stays up.
		while (MonoSingleton<RankManager>.instance.dataState != EDataState.READY_TO_SHOW) {
			yield return null;
		}
		
		AddRankDataByNum (RankManager.INITNUM);
		RefreshRankList (_currMMRInfoList);

		RefreshOwnInfo ();

		MonoSingleton<LoadingManager>.instance.HideLoading();
		yield return 0;
	}

	private void AddRankDataByNum(int  num)
	{
		if (MonoSingleton<RankManager>.instance.mmrRankInfo.Count > _currMMRInfoList.Count) 
		{
			// Takes the smaller of num and the entries not yet copied. With 35 in RankManager, 20
			// copied and num 30, it takes 15 starting at index 20.
			int tempNum = MonoSingleton<RankManager>.instance.mmrRankInfo.Count - _currMMRInfoList.Count >= num ? num : MonoSingleton<RankManager> .instance.mmrRankInfo.Count - _currMMRInfoList.Count;
			List<UserMMRRankInfo> tempMMRList = MonoSingleton<RankManager>.instance.mmrRankInfo.GetRange(_currMMRInfoList.Count, tempNum);
			
			_currMMRInfoList.AddRange(tempMMRList);
		}
	}

	private void RefreshRankList(List<UserMMRRankInfo> infoList)
	{
		int infoListCount = infoList == null ? 0 : infoList.Count;
		
		// Extra cells are unbound, hidden and removed from the list, but they stay children of the
		// content so CreateRankCell can reuse them.
		if(_currRankingCellList.Count > infoListCount)
		{
			for(int i = infoListCount; i < _currRankingCellList.Count; i++)
			{
				_currRankingCellList[i].mmrInfo = null;
				_currRankingCellList[i].gameObject.SetActive(false);
			}
			_currRankingCellList.RemoveRange(infoListCount,  _currRankingCellList.Count - infoListCount);
		}
		else if(_currRankingCellList.Count < infoListCount)
		{
			for(int i = _currRankingCellList.Count; i < infoListCount; i++)
			{
				_currRankingCellList.Add (CreateRankCell());
			}
		}
		
		for (int i = 0; i < infoListCount; i++)
		{
			_currRankingCellList [i].mmrInfo = infoList [i];
		}
	}

	private void RefreshOwnInfo()
	{
		// The user's entry is found by nickname; the first match is used, or null if none matches.
		UserMMRRankInfo ownRankInfo = MonoSingleton<RankManager>.instance.mmrRankInfo.Find( s => s.nickName == UserProfile.current.userInfo.nickname );

		_ownrankCell.mmrInfo = ownRankInfo;
		_ownrankCell.SetIconAndName( UserProfile.current.userInfo.nickname, UserProfile.current.userInfo.iconId);
	}

	private UIControlDuelRankCell CreateRankCell()
	{
		GameObject gameObj = null;
		UIControlDuelRankCell script = null;
		
		// With no spare child, it clones the last child, or the UIControlRankingCell prefab from
		// Resources if the content is empty. Otherwise it reuses the child at the list's current
		// count.
		if(mainContentRect.transform.childCount <= _currRankingCellList.Count)
		{
			GameObject subject = mainContentRect.transform.childCount > 0 ? mainContentRect.transform.GetChild(mainContentRect.transform.childCount - 1).gameObject : Resources.Load<GameObject>("UIControlRankingCell");
			
			gameObj = Instantiate<GameObject>(subject);
			gameObj.name = string.Format ("UIControlRankingCell {0}", _currRankingCellList.Count);
			script = gameObj.GetComponent<UIControlDuelRankCell>();
			// Passing false keeps the clone's local position, rotation and scale relative to the
			// new parent.
			script.gameObject.transform.SetParent(mainContentRect.transform, false);
		}
		else
		{
			gameObj = mainContentRect.transform.GetChild(_currRankingCellList.Count).gameObject;
			script = gameObj.GetComponent<UIControlDuelRankCell>();
		}
		
		script.InitDefault ();
		
		gameObj.gameObject.SetActive(true);
		
		return script;
	}
	public void OnScrollViewDragFinish(object obj, PointerEventData data)
	{}

	public void OnScrollViewDragEnd()
	{
		float viewHeight = mainScrollRect.GetComponent<RectTransform>().sizeDelta.y;
		float remainHeight = viewHeight - mainContentRect.sizeDelta.y;
		
		// This is true once the content has been scrolled down to its bottom edge, where its y
		// position reaches its height minus the viewport height.
		if(mainContentRect.anchoredPosition.y >= mainContentRect.sizeDelta.y - mainScrollRect.GetComponent<RectTransform>().sizeDelta.y)
		{
			Debug.Log("enter");
		}
	}
}
