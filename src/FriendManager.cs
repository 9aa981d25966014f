/*
 * Gathers the player's friend list from up to three sources and wraps the friend and gift server
 * calls. The three sources are a PlayReal SDK, Facebook-linked PlayFab friends and the game
 * server's own list. GetFriendList and CacheFriendList start one fetch per source in parallel,
 * each with its own completion flag, and poll every frame until all three flags are set. The first
 * list that finishes is stored in the shared friends property, which later analytics calls read.
 * Most other members are coroutines that the caller must start; each sends one NetworkManager
 * request and reports through one of the public events rather than a return value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using Dobble.WelviNor;
using Dobble.Net;
using RemoveFriendResult = Dobble.Net.RemoveFriendResult;
using System.Text;
using System.Linq;

public class FriendManager : MonoSingleton<FriendManager> {
	/// <summary>
	/// Completion events raised by the public coroutines below; a handler that is not subscribed is
	/// simply skipped, because every raise checks for null first.
	/// </summary>
	public event Callback<List<string>> onFinishDeleteFriends;
	public event Callback<ErrorCode, string> onFinishDeleteFriend;
	/// <summary>
	/// Raised by RunSendGift with the error code (ErrorCode.None on success), the sender's send and
	/// receive counts taken from the response, and the target id; both counts stay 0 on failure.
	/// </summary>
	public event Callback<ErrorCode, int, int, string> onFinishSendGift;
	public event Callback<ErrorCode, int, int, string> onFinishGetGift;
	public event Callback onFinishSendAllGift;
	public event Callback onFinishGetAllGift;
	public event Callback<List<SimplifiedPlayerInfo>> onFinishRecommendFriends;
	public event Callback<bool, AccountInfo> onFinishSearch;
	public event Callback<ErrorCode, string> onFinishAddFriend;
	public event Callback<ErrorCode, string> onFinishAgree;
	public event Callback<ErrorCode, string> onFinishRefuse;
	public event Callback<List<string>> onFinishGetRequest;
	public event Callback<List<string>> onFinishGetGiftMailList;
	/// <summary>
	/// Raised by RunGetFriendGiftRecord with the newest lastTime found in the response, the send
	/// and receive counts, and the ids of players with a positive send count in the records.
	/// </summary>
	public event Callback<long, int, int, List<string>> onFinishGetgiftRecord;
	/// <summary>
	/// Shared friend list; it stays null until GetFriendList or CacheFriendList completes, and only
	/// the first completed fetch assigns it because both check for null before writing.
	/// </summary>
	public List<Friend> friends {
		get;
		set;
	}
	
	/// <summary>
	/// Linear scan of friends comparing internalId with ID; returns false when the list has not
	/// been loaded yet, and stops at the first match.
	/// </summary>
	public bool ContainFrined(string ID)
	{
		bool isContain = false;
		
		if ( friends != null )
		{
			foreach ( var item in friends )
				if ( item.internalId == ID)
				{
					isContain = true;
					break;
				}
		}
		return isContain;

	}

	#region API
	/// <summary>
	/// Adds a friend through the PlayFab client API directly, not through NetworkManager;
	/// sucessHandle receives the Created flag from the PlayFab result.
	/// </summary>
	public void AddFriend(string playfabID, Callback<bool> sucessHandle, Callback<Error> errorHandle)
	{
		StartCoroutine(RunAddFriendProcess(playfabID, sucessHandle, errorHandle));
	}
	
	/// <summary>
	/// Removes a friend through the PlayFab client API; sucessHandle takes no arguments, and
	/// errorHandle receives the PlayFab error message wrapped in an Error.
	/// </summary>
	public void DeleteFriend(string playfabID, Callback sucessHandle, Callback<Error> errorHandle)
	{
		StartCoroutine(RunDeleteFriendProcess(playfabID, sucessHandle, errorHandle));
	}
	
	/// <summary>
	/// Turns PlayFab's callback-style AddFriend into a coroutine: the two lambdas capture either
	/// the result or the error into locals, and the loop below waits for one of them.
	/// </summary>
	IEnumerator RunAddFriendProcess(string playfabID, Callback<bool> sucessHandle, Callback<Error> errorHandle)
	{
		Debugger.Log("[Message] Add friend ");

		var addFriendRequest = new AddFriendRequest { FriendPlayFabId = playfabID };
		PlayFab.ClientModels.AddFriendResult addFriendResult = null;
		PlayFabError error = null;

		PlayFabClientAPI.AddFriend
		(addFriendRequest, 
		 r => addFriendResult = r, 
		 e => error = e, 
		 null);
		// Polls once per frame; the loop only ends after PlayFab invokes one of the two lambdas,
		// so it waits as long as the call is outstanding.
		while(addFriendResult == null && error == null) {
			yield return null;
		}
		
		if (error != null)
		{
			if(errorHandle != null) errorHandle(new Error(error.ErrorMessage));
			yield break;
		}
		
		// Reached only when error is null, which means the loop exited because the result was
		// assigned.
		if (addFriendResult != null)
		{
			if(sucessHandle != null) sucessHandle(addFriendResult.Created);
			yield break;
		}
		
		
	}

	/// <summary>
	/// Same capture-and-poll pattern as RunAddFriendProcess, using RemoveFriend; on success the
	/// result content is not passed on, only the fact that it arrived.
	/// </summary>
	IEnumerator RunDeleteFriendProcess(string playfabID, Callback sucessHandle, Callback<Error> errorHandle)
	{
		Debugger.Log("[Message] delete friend ");
		var removeFriendRequest = new RemoveFriendRequest { FriendPlayFabId = playfabID };
		PlayFab.ClientModels.RemoveFriendResult removeFirendResult = null;
		PlayFabError error = null;
		
		PlayFabClientAPI.RemoveFriend
			(removeFriendRequest, 
			 r => removeFirendResult = r, 
			 e => error = e, 
			 null);
		while(removeFirendResult == null && error == null) {
			yield return null;
		}
		
		if (error != null)
		{
			if(errorHandle != null) errorHandle(new Error(error.ErrorMessage));
			yield break;
		}
		
		if (removeFirendResult != null)
		{
			if(sucessHandle != null) sucessHandle();
			yield break;
		}
		
		
	}

	/// <summary>
	/// Starts the merged friend fetch as a coroutine on this singleton, so callers do not need to
	/// start it themselves.
	/// </summary>
	public void GetFriends(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
	{
		StartCoroutine(GetFriendList(successHandle, errorHandle));
	}
	
	/// <summary>
	/// Merges friends from PlayReal, Facebook and the game server into one list keyed by
	/// internalId, then fills in each entry's duelPoint, level, icon and name from
	/// UserPortraitManager. errorHandle can fire once for each failing source, and successHandle
	/// still runs afterwards with whatever the other sources returned.
	/// </summary>
	IEnumerator GetFriendList(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
	{
		List<Friend> finalResult = new List<Friend>();

		// One flag per source; each flag is set when that source is finished (including its
		// profile lookup) or has failed, and the wait loop below needs all three before it
		// reports.
		bool isGetPlayRealFriends = false;
		bool isGetFBFriends = false;
		bool isGetPlayFabFriends  = false;
		
		// When not logged in to PlayReal, the flag is set right away so the wait loop does not
		// wait on a source that was never queried.
		if( PlayRealSDK.instance.isLogedIn )
		{
			PlayRealSDK.instance.GetFriends(results =>
			{
				foreach(var item in results)
				{
					Debugger.Log(string.Format("<color=green>[Message]Play Real Friend:{0}</color>",item.internalId));

					// De-duplicates by internalId: a friend already added by an earlier callback
					// is not added again, so the list holds one entry per id whichever source
					// answered first.
					if ( finalResult.Find( s => s.internalId == item.internalId ) == null )
						finalResult.Add(item);

					item.EfriendSouce |= EFriendSource.PlayReal;
				}

				// Profile details are fetched for the whole batch of ids in one call; for an empty
				// batch there is nothing to fetch, so the else branch marks the source done
				// directly.
				if( results.Count != 0 )
				{
					List<string> ids = results.Select( s => s.internalId ).ToList();
					UserPortraitManager.instance.GetSimlifiedPlayerInfoByGroup(infos =>
					{
						// The flag is set inside the profile callback, so this source counts as
						// finished only after its profile data has been received.
						isGetPlayRealFriends = true;
						foreach(var info in infos)
						{
							int index = finalResult.FindIndex( s => s.internalId == info.id );
							if( index != -1 )
							{
								finalResult[index].duelPoint = info.duelPoint;
								// Each info is matched to its list entry by id; an info whose id
								// is not in finalResult (index -1) is ignored. Level is derived
								// from experience rather than stored.
								finalResult[index].level = GamePlayDataManager.instance.GetLevelByExp(info.exp);
								finalResult[index].icon = info.iconId;
								finalResult[index].name = info.nickName;
							}
						}
					}, ids, null);
				}else
				{
					// No PlayReal friends: nothing to enrich, so the source is finished at once.
					isGetPlayRealFriends = true;
				}
			}, 
			e => 
			{
				// A PlayReal failure is forwarded to errorHandle but still marks the source done,
				// so the overall fetch goes on with the other sources.
				if( errorHandle != null )
					errorHandle(e);

				Debugger.Log(string.Format("<color=green>[Message]Error:{0}</color>",e.message));
				isGetPlayRealFriends = true;
			});
		}else
		{
			// Not logged in to PlayReal, so this source contributes nothing.
			isGetPlayRealFriends = true;
		}
		
		// The Facebook branch runs only while the Facebook SDK reports a login; its results go
		// through the same de-duplicate and enrich steps as PlayReal.
		if(FB.IsLoggedIn)
		{
			StartCoroutine(RunGetFaceBookFriendListProcess(results => {
				
				foreach(var item in results)
				{
					if ( finalResult.Find( s => s.internalId == item.internalId ) == null )
						finalResult.Add(item);

					Debugger.Log(string.Format("<color=green>FB Friend:{0}</color>",item.internalId));

					item.EfriendSouce |= EFriendSource.FaceBook;
				}

				if( results.Count != 0 )
				{
					List<string> ids = results.Select( s => s.internalId ).ToList();
					UserPortraitManager.instance.GetSimlifiedPlayerInfoByGroup(infos =>
					{
						isGetFBFriends = true;
						foreach(var info in infos)
						{
							int index = finalResult.FindIndex( s => s.internalId == info.id );
							if( index != -1 )
							{
								finalResult[index].duelPoint = info.duelPoint;
								finalResult[index].level = GamePlayDataManager.instance.GetLevelByExp(info.exp);
								finalResult[index].icon = info.iconId;
								finalResult[index].name = info.nickName;
							}
						}
					}, ids, null);
				}else
				{
					isGetFBFriends = true;
				}
				
			},
			e => 
			{
				if( errorHandle != null )
					errorHandle(e);

				Debugger.Log(string.Format("<color=green>Error:{0}</color>",e.message));
				isGetFBFriends = true;
			}));
		}else
		{
			isGetFBFriends = true;
		}

		// The game-server list is always queried, whatever the login state; its entries carry only
		// internalId until the profile lookup below fills in the rest.
		StartCoroutine(RunGetPlayfabFriendList(results => {

			foreach(var item in results)
			{
				if ( finalResult.Find( s => s.internalId == item.internalId ) == null )
					finalResult.Add(item);
				Debugger.Log(string.Format("<color=green>Playfab Friend:{0}</color>",item.internalId));

				item.EfriendSouce |= EFriendSource.PlayFab;
			}

			if( results.Count != 0 )
			{
				List<string> ids = results.Select( s => s.internalId ).ToList();
				UserPortraitManager.instance.GetSimlifiedPlayerInfoByGroup(infos =>
				{
					isGetPlayFabFriends = true;
					foreach(var info in infos)
					{
						int index = finalResult.FindIndex( s => s.internalId == info.id );
						if( index != -1 )
						{
							finalResult[index].duelPoint = info.duelPoint;
							finalResult[index].level = GamePlayDataManager.instance.GetLevelByExp(info.exp);
							finalResult[index].icon = info.iconId;
							finalResult[index].name = info.nickName;
						}
					}
				}, ids, null);
			}else
			{
				isGetPlayFabFriends = true;
			}
			
		},
		e => 
		{
			if( errorHandle != null )
				errorHandle(e);
			
			Debugger.Log(string.Format("<color=green>Error:{0}</color>",e.message));
			isGetPlayFabFriends = true;
		}));

		// All three fetches run at the same time; this loop resumes once per frame until every
		// flag is true, so callbacks may arrive in any order.
		while(isGetPlayRealFriends == false || isGetFBFriends == false || isGetPlayFabFriends == false)
			yield return null;//wait
		
		// Caches only when nothing is cached yet; later calls return fresh lists to successHandle
		// but leave the shared friends property as it was.
		if(FriendManager.instance.friends == null)
			FriendManager.instance.friends = finalResult;

		if( successHandle != null )
			successHandle(finalResult);
	}
	/// <summary>
	/// Lighter variant of GetFriendList: it merges the same three sources but skips the profile
	/// lookup and only logs errors. It is public and returns IEnumerator, so the caller must start
	/// it with StartCoroutine.
	/// </summary>
	public IEnumerator CacheFriendList(Callback<List<Friend>> successHandle = null)
	{
		List<Friend> finalResult = new List<Friend>();
		
		bool isGetPlayRealFriends = false;
		bool isGetFBFriends = false;
		bool isGetPlayFabFriends  = false;
		
		if( PlayRealSDK.instance.isLogedIn )
		{
			PlayRealSDK.instance.GetFriends(results =>
			                                {
				foreach(var item in results)
				{
					Debugger.Log(string.Format("<color=green>[Message]Play Real Friend:{0}</color>",item.internalId));
					
					if ( finalResult.Find( s => s.internalId == item.internalId ) == null )
						finalResult.Add(item);
					
					item.EfriendSouce |= EFriendSource.PlayReal;
				}
				
				// Without a profile lookup, each source is marked done as soon as its list is
				// merged.
				isGetPlayRealFriends = true;
			}, 
			e => 
			                                {
				Debugger.Log(string.Format("<color=green>[Message]Error:{0}</color>",e.message));
				isGetPlayRealFriends = true;
			});
		}else
		{
			isGetPlayRealFriends = true;
		}
		
		if(FB.IsLoggedIn)
		{
			StartCoroutine(RunGetFaceBookFriendListProcess(results => {
				
				foreach(var item in results)
				{
					if ( finalResult.Find( s => s.internalId == item.internalId ) == null )
						finalResult.Add(item);
					
					Debugger.Log(string.Format("<color=green>FB Friend:{0}</color>",item.internalId));
					
					item.EfriendSouce |= EFriendSource.FaceBook;
				}
				isGetFBFriends = true;
				
			},
			                                         e => 
			                                         {
				Debugger.Log(string.Format("<color=green>Error:{0}</color>",e.message));
				isGetFBFriends = true;
			}));
		}else
		{
			isGetFBFriends = true;
		}
		
		StartCoroutine(RunGetPlayfabFriendList(results => {
			
			foreach(var item in results)
			{
				if ( finalResult.Find( s => s.internalId == item.internalId ) == null )
					finalResult.Add(item);
				Debugger.Log(string.Format("<color=green>Playfab Friend:{0}</color>",item.internalId));
				
				item.EfriendSouce |= EFriendSource.PlayFab;
			}
			isGetPlayFabFriends = true;
			
		},
		                                       e => 
		                                       {
			Debugger.Log(string.Format("<color=green>Error:{0}</color>",e.message));
			isGetPlayFabFriends = true;
		}));
		
		while(isGetPlayRealFriends == false || isGetFBFriends == false || isGetPlayFabFriends == false)
			yield return null;//wait

		
		// Same first-write-only caching as GetFriendList, so whichever of the two methods
		// completes first fills friends.
		if(FriendManager.instance.friends == null)
			FriendManager.instance.friends = finalResult;


		
		if( successHandle != null )
			successHandle(finalResult);
	}
	
	/// <summary>
	/// Reads the PlayFab friend list and keeps only entries that have FacebookInfo; the Facebook id
	/// goes into userid, while internalId stays the PlayFab id so entries merge with the other
	/// sources.
	/// </summary>
	IEnumerator RunGetFaceBookFriendListProcess(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
	{
		Debugger.Log("[Message] Get friend list begin");
		
		var request = new GetFriendsListRequest();
		GetFriendsListResult result = null;
		PlayFabError error = null;
		
		PlayFabClientAPI.GetFriendsList
		(request, 
		 r => { result = r; Debugger.Log(string.Format( "[Message] GetFriendList result. friend count: {0}", r.Friends == null ? "Null": r.Friends.Count.ToString() )); }, 
		 e => { error = e; Debugger.Log(string.Format( "[Error] GetFriendList failed with error {0}", e.ErrorMessage)); }, 
		 null);
		// Same per-frame wait as the add and remove coroutines; the logging lambdas above run
		// before this loop sees the assignment.
		while(result == null && error == null) {
			yield return null;
		}
		
		if (error != null)
		{
			Debugger.Log(string.Format( "[Error] Get friend list failed with error {0}", error.ErrorMessage));
			// A PlayFab error is converted into a NetError with ErrorCode.Unknown, so callers see
			// one error type for every source.
			if(errorHandle != null) errorHandle(new NetError("Unknown", error.ErrorMessage, "Error", 200, ErrorCode.Unknown));
			yield break;
		}
		
		Debugger.Log("[Message] Get friend list end");

		var friends = new List<Friend>();
		if( result.Friends != null && result.Friends.Count > 0 )
		{
			for(int i = 0; i < result.Friends.Count; ++i)
			{
				var info = result.Friends[i];
				// Friends without linked Facebook data are dropped here; they can still arrive
				// through the server list.
				if( info.FacebookInfo == null )
					continue;

				var friend = new Friend();
				friend.internalId = info.FriendPlayFabId;
				friend.name = info.FacebookInfo.FullName;
				friend.userid = info.FacebookInfo.FacebookId;
				friends.Add(friend);
			}
		}

		if(successHandle != null) successHandle(friends);
	}
	
	/// <summary>
	/// Variant that keeps every PlayFab friend, using the PlayFab id as both internalId and userid
	/// and the PlayFab Username as name.
	/// </summary>
	IEnumerator RunGetPlayfabFriendListProcess(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
	{
		Debugger.Log("[Message] Get friend list begin");
		
		var request = new GetFriendsListRequest();
		GetFriendsListResult result = null;
		PlayFabError error = null;
		
		PlayFabClientAPI.GetFriendsList
		(request, 
		 r => { result = r; Debugger.Log(string.Format( "[Message] GetFriendList result. friend count: {0}", r.Friends == null ? "Null": r.Friends.Count.ToString() )); }, 
		 e => { error = e; Debugger.Log(string.Format( "[Error] GetFriendList failed with error {0}", e.ErrorMessage)); }, 
		 null);
		while(result == null && error == null) {
			yield return null;
		}
		
		if (error != null)
		{
			Debugger.Log(string.Format( "[Error] Get friend list failed with error {0}", error.ErrorMessage));
			if(errorHandle != null) errorHandle(new NetError("Unknown", error.ErrorMessage, "Error", 200, ErrorCode.Unknown));
			yield break;
		}
		
		Debugger.Log("[Message] Get friend list end");
		
		var friends = new List<Friend>();
		if( result.Friends != null && result.Friends.Count > 0 )
		{
			for(int i = 0; i < result.Friends.Count; ++i)
			{
				var info = result.Friends[i];
				
				var friend = new Friend();
				friend.internalId = info.FriendPlayFabId;
				friend.name = info.Username;
				friend.userid = info.FriendPlayFabId;
				friends.Add(friend);
			}
		}
		
		if(successHandle != null) successHandle(friends);
	}

	/// <summary>
	/// Fetches the game server's friend list through NetworkManager; the response carries only id
	/// strings.
	/// </summary>
	IEnumerator RunGetPlayfabFriendList(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
	{
		var param = new GetFriendListParameter();
		
		var getAsync = NetworkManager.instance.SendMessage<
			IGetFriendListAPI, GetFriendListParameter, GetFriendListResult>
				(param,null, null);
		// Running the request as a nested coroutine pauses this one until the request finishes,
		// after which hasError, error and result can be read.
		yield return StartCoroutine(getAsync);
		

		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>Get Playfab FriendList failed with error: {0}</color>", getAsync.error.message));
			if(errorHandle != null) errorHandle(new NetError("Unknown", getAsync.error.message, "Error", 200, ErrorCode.Unknown));
			yield break;
		}
		
		Debugger.Log(string.Format("<color=green>Get Playfab FriendList success Friend Count: {0}</color>", getAsync.result.friends.Count));
		
		var friends = new List<Friend>();
		// Only internalId is set; name, level, icon and duelPoint stay at their defaults until
		// GetFriendList's profile lookup fills them.
		for(int i = 0; i < getAsync.result.friends.Count; ++i)
		{
			var friendId = getAsync.result.friends[i];
			Debugger.Log(string.Format("<color=green>{0}</color>", friendId));
			var friend = new Friend();
			
			friend.internalId = friendId;
			
			friends.Add(friend);
		}
		
		if(successHandle != null)
		{
			successHandle(friends);
		}
	}
	/// <summary>
	/// Loads the gift mail list, logs every mail, and reports the sender of each mail through
	/// onFinishGetGiftMailList. On error it only logs, and the event is not raised.
	/// </summary>
	public IEnumerator RunGetFriendGiftMailList()
	{
		var param = new GetFriendGiftMailListParameter();
		
		var getAsync = NetworkManager.instance.SendMessage<
			IGetFriendGiftMailListAPI, GetFriendGiftMailListParameter, GetFriendGiftMailListResult>
				(param,null, null);
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>GetFriendGiftMailList failed with error: {0}</color>", getAsync.error.message));
			yield break;
		}
		
		List<string> PlayerIDs = new List<string>();
		Debugger.Log(string.Format("<color=magenta>GetFriendGiftMailList success</color>"));
		// mails is iterated as key-value pairs and only the value is used; each mail adds one
		// sender, so a sender with three mails appears three times in the reported list.
		foreach(var item in getAsync.result.mails)
		{
			var mail = item.Value;
			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.Append("MailInfo:\n");
			sb.AppendFormat("id: {0}\n", mail.uniqueKey);
			sb.AppendFormat("type: {0}\n", mail.type);
			sb.AppendFormat("title: {0}\n", mail.title);
			sb.AppendFormat("time: {0}\n", mail.time);
			sb.AppendFormat("picked: {0}\n", mail.picked);
			sb.AppendFormat("sender: {0}\n", mail.sender);
			sb.AppendFormat("content: {0}\n", mail.content);
			if(mail.attachements != null)
			{
				sb.Append("attachments:");
				for(int i = 0; i < mail.attachements.Count; ++i)
				{
					var _item = mail.attachements[i];
					sb.AppendFormat(" [{0} x {1}] ", _item.type, _item.count);
				}
				sb.Append("\n");
			}
			sb.Append("</color>\n");

			Debugger.Log(sb.ToString());

			// The sender field is what gets reported; callers treat these as player ids.
			PlayerIDs.Add(mail.sender);
		}

		if(onFinishGetGiftMailList != null)
		{
			onFinishGetGiftMailList(PlayerIDs);
		}
	}

	/// <summary>
	/// Loads gift send and receive totals plus per-friend send records, and reduces them to one
	/// event: the latest timestamp, both counts, and the ids of friends with a positive send count.
	/// </summary>
	public IEnumerator RunGetFriendGiftRecord()
	{
		var param = new GetFriendGiftRecordParameter();
		
		var getAsync = NetworkManager.instance.SendMessage<
			IGetFriendGiftRecordAPI, GetFriendGiftRecordParameter, GetFriendGiftRecordResult>
				(param,null, null);
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>GetFriendGiftRecord failed with error: {0}</color>", getAsync.error.message));
			yield break;
		}

		// Starts at 0 and is only raised by Math.Max below, so a response with no send info,
		// receive info or records reports 0.
		long timeStamp = 0;
		int sendCount = 0;
		int receiveCount = 0;
		List<string> playerIDs = new List<string>();
		Debugger.Log(string.Format("<color=magenta>GetFriendGiftRecord success</color>"));
		if(getAsync.result.sendInfo != null)
		{
			// lastTime is divided by 1000 with integer division before conversion, which drops the
			// remainder; for example 90500 becomes 90.
			var date = TimeUtility.ToDateTimeUTC(getAsync.result.sendInfo.lastTime / 1000);

			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.Append("SendGiftInfo:\n");
			sb.AppendFormat("count: {0}\n", getAsync.result.sendInfo.count);
			sb.AppendFormat("laststamp: {0}\n", getAsync.result.sendInfo.lastTime);
			sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("</color>");

			Debugger.Log(sb.ToString());

			sendCount = getAsync.result.sendInfo.count;
			// Keeps the largest lastTime seen; for example send 5000, receive 7000 and a record at
			// 6000 end with timeStamp 7000.
			timeStamp = System.Math.Max(timeStamp, getAsync.result.sendInfo.lastTime);
		}
		
		if(getAsync.result.receiveInfo != null)
		{
			var date = TimeUtility.ToDateTimeUTC(getAsync.result.receiveInfo.lastTime / 1000);
			
			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.Append("ReceiveGiftInfo:\n");
			sb.AppendFormat("count: {0}\n", getAsync.result.receiveInfo.count);
			sb.AppendFormat("laststamp: {0}\n", getAsync.result.receiveInfo.lastTime);
			sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("</color>");
			
			Debugger.Log(sb.ToString());

			receiveCount = getAsync.result.receiveInfo.count;
			timeStamp = System.Math.Max(timeStamp, getAsync.result.receiveInfo.lastTime);
		}
		
		if(getAsync.result.sendRecords != null)
		{
			foreach(var item in getAsync.result.sendRecords)
			{
				var date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000);
				
				StringBuilder sb = new StringBuilder();
				sb.Append("<color=green>");
				sb.Append("SendGiftRecordInfo:");
				sb.AppendFormat("userId: {0}\n", item.Value.userId);
				sb.AppendFormat("count: {0}\n", item.Value.count);
				sb.AppendFormat("laststamp: {0}\n", item.Value.lastTime);
				sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
				sb.Append("</color>");
				
				Debugger.Log(sb.ToString());

				// Only records with count above 0 are reported, so a friend with a record of count
				// 0 is left out of playerIDs while its lastTime still counts toward timeStamp.
				if(item.Value.count > 0)
				{
					playerIDs.Add(item.Value.userId);
				}

				timeStamp = System.Math.Max(timeStamp, item.Value.lastTime);
			}
		}

		// Raised only on success; on a request error the coroutine has already ended above without
		// raising anything.
		if(onFinishGetgiftRecord != null)
		{
			onFinishGetgiftRecord(timeStamp, sendCount, receiveCount, playerIDs);
		}
	}

	public IEnumerator RunSendGiftAll(List<string> playfabIDs)
	{
		Debugger.Log("send gift all");
		yield break;
	}

	/// <summary>
	/// Sends one gift to playfabID, reports the sender's updated counts through onFinishSendGift,
	/// then advances the daily mission for sending energy to friends and shows its message.
	/// </summary>
	public IEnumerator RunSendGift(string playfabID)
	{
		Debugger.Log("send gift");
		var param = new SendGiftToFriendParameter();
		param.userId = playfabID;

		// The last argument is a filter on server errors that returns false for MaxGiftSendNum and
		// true for every other code, so the send limit is set apart from other failures.
		var getAsync = NetworkManager.instance.SendMessage<
			ISendGiftToFriendAPI,SendGiftToFriendParameter,SendGiftToFriendResult>
				(param,null, null, true, 0, false, e => {
			return e.code != ErrorCode.MaxGiftSendNum;
		});
		yield return StartCoroutine(getAsync);
		
		int sendCount = 0;
		int receiveCount = 0;
		// On failure the event carries the error code with both counts still 0, and the daily
		// mission is not updated.
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			if(onFinishSendGift != null)
			{
				onFinishSendGift(getAsync.error.code, sendCount, receiveCount, playfabID);
			}
			Debugger.Log(string.Format("<color=red>SendGiftToFriend failed with error: {0}</color>", getAsync.error.message));
			yield break;
		}

		Debugger.Log(string.Format("<color=green>SendGiftToFriend success</color>"));
		if(getAsync.result.sendInfo != null)
		{
			var date = TimeUtility.ToDateTimeUTC(getAsync.result.sendInfo.lastTime / 1000);

			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.Append("SendGiftInfo:\n");
			sb.AppendFormat("count: {0}\n", getAsync.result.sendInfo.count);
			sb.AppendFormat("laststamp: {0}\n", getAsync.result.sendInfo.lastTime);
			sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("</color>");

			Debugger.Log(sb.ToString());

			sendCount = getAsync.result.sendInfo.count;
		}
		
		if(getAsync.result.receiveInfo != null)
		{
			var date = TimeUtility.ToDateTimeUTC(getAsync.result.receiveInfo.lastTime / 1000);
			
			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.Append("ReceiveGiftInfo:\n");
			sb.AppendFormat("count: {0}\n", getAsync.result.receiveInfo.count);
			sb.AppendFormat("laststamp: {0}\n", getAsync.result.receiveInfo.lastTime);
			sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("</color>");
			
			Debugger.Log(sb.ToString());

			receiveCount = getAsync.result.receiveInfo.count;
		}
		
		if(getAsync.result.sendRecords != null)
		{
			foreach(var item in getAsync.result.sendRecords)
			{
				var date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000);
				
				StringBuilder sb = new StringBuilder();
				sb.Append("<color=green>");
				sb.Append("SendGiftRecordInfo:");
				sb.AppendFormat("userId: {0}\n", item.Value.userId);
				sb.AppendFormat("count: {0}\n", item.Value.count);
				sb.AppendFormat("laststamp: {0}\n", item.Value.lastTime);
				sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
				sb.Append("</color>");
				
				Debugger.Log(sb.ToString());
			}
		}
		
		// The event is raised before the mission update, so handlers run first and see counts from
		// this response only.
		if(onFinishSendGift != null)
		{
			onFinishSendGift(ErrorCode.None, sendCount, receiveCount, playfabID);
		}


		//daily misson
		List<string> dailyMissionNotifyMsg = new List<string>();

		// Records one send toward the daily mission; dailyMissionNotifyMsg is filled by
		// UpdateMission with the texts that the next two lines display.
		DailyMissonController.instance.UpdateMission(EMissionType.send_energy_to_friends, 
		                                             DailyMissonController.ECompareType.None, 
		                                             0,
		                                             "-1", 
		                                             1, dailyMissionNotifyMsg);
			
		// The messages gathered above are handed to the tournament UI's task panel, which is then
		// shown.
		TournamentController.instance.uiControlTaskMessage.SetDailyMission(dailyMissionNotifyMsg);
		TournamentController.instance.uiControlTaskMessage.OnShow();
	}

	public IEnumerator RunGetGiftAll(List<string> playfabIDs)
	{
		Debugger.Log("get gift all");
		yield break;
	}

	/// <summary>
	/// Claims the gift sent by playfabID and reports the updated counts through onFinishGetGift;
	/// unlike RunSendGift it touches no mission.
	/// </summary>
	public IEnumerator RunGetGift(string playfabID)
	{
		Debugger.Log("get gift");
		var param = new ReceiveGiftFromFriendParameter();
		param.userId = playfabID;
		
		// The error filter returns false for MaxGiftReceiveNum and DuplicatedGift and true for
		// every other code.
		var getAsync = NetworkManager.instance.SendMessage<
			IReceiveGiftFromFriendAPI,ReceiveGiftFromFriendParameter,ReceiveGiftFromFriendResult>
				(param,null, null, true, 0, false, e => {
			return e.code != ErrorCode.MaxGiftReceiveNum && e.code != ErrorCode.DuplicatedGift;
		});
		yield return StartCoroutine(getAsync);
		
		int sendCount = 0;
		int receiveCount = 0;

		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>ReceiveGiftFromFriend failed with error: {0}</color>", getAsync.error.message));
			// As in RunSendGift, a failure is reported with both counts at 0.
			if(onFinishGetGift != null)
			{
				onFinishGetGift(getAsync.error.code, sendCount, receiveCount, playfabID);
			}
			yield break;
		}
		
		Debugger.Log(string.Format("<color=green>ReceiveGiftFromFriend success</color>"));

		if(getAsync.result.sendInfo != null)
		{
			var date = TimeUtility.ToDateTimeUTC(getAsync.result.sendInfo.lastTime / 1000);
			
			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.Append("SendGiftInfo:\n");
			sb.AppendFormat("count: {0}\n", getAsync.result.sendInfo.count);
			sb.AppendFormat("laststamp: {0}\n", getAsync.result.sendInfo.lastTime);
			sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("</color>");
			
			Debugger.Log(sb.ToString());

			sendCount = getAsync.result.sendInfo.count;
		}
		
		if(getAsync.result.receiveInfo != null)
		{
			var date = TimeUtility.ToDateTimeUTC(getAsync.result.receiveInfo.lastTime / 1000);
			
			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.Append("ReceiveGiftInfo:\n");
			sb.AppendFormat("count: {0}\n", getAsync.result.receiveInfo.count);
			sb.AppendFormat("laststamp: {0}\n", getAsync.result.receiveInfo.lastTime);
			sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
			sb.Append("</color>");
			
			Debugger.Log(sb.ToString());

			receiveCount = getAsync.result.receiveInfo.count;
		}
		
		if(getAsync.result.sendRecords != null)
		{
			foreach(var item in getAsync.result.sendRecords)
			{
				var date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000);
				
				StringBuilder sb = new StringBuilder();
				sb.Append("<color=green>");
				sb.Append("SendGiftRecordInfo:");
				sb.AppendFormat("userId: {0}\n", item.Value.userId);
				sb.AppendFormat("count: {0}\n", item.Value.count);
				sb.AppendFormat("laststamp: {0}\n", item.Value.lastTime);
				sb.AppendFormat("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss"));
				sb.Append("</color>");
				
				Debugger.Log(sb.ToString());
			}
		}
		
		if(onFinishGetGift != null)
		{
			onFinishGetGift(ErrorCode.None, sendCount, receiveCount, playfabID);
		}
	}

	/// <summary>
	/// Removes several friends one after another; onFinishDeleteFriends fires once at the end with
	/// the ids that were removed, provided at least one was.
	/// </summary>
	public IEnumerator RunDeleteFriend(List<string> playfabIDs)
	{
		Debugger.Log("delete friend");

		List<string> successDeleteIDs = new List<string>();

		// One parameter object is reused for every request; this works because each request is
		// awaited before userId is overwritten.
		var param = new RemoveFriendParameter();
		int pointer = 0;
		foreach(var item in playfabIDs)
		{
			param.userId = item;
			var getAsync = NetworkManager.instance.SendMessage<
				IRemoveFriendAPI,RemoveFriendParameter,RemoveFriendResult>
					(param,null, null, true, 0, false, e => {
				return e.code != ErrorCode.InvalidRemoveFriendTime;
			});
			// Waiting here makes the removals strictly sequential, one request per id in list
			// order.
			yield return StartCoroutine(getAsync);
			
			if(getAsync.hasError)
			{
				Debugger.Log(getAsync.error.code.ToString());
				Debugger.Log(string.Format("<color=red>RemoveFriend failed with error: {0}</color>", getAsync.error.message));
				// The first failure ends the whole coroutine, so ids later in the list are not
				// tried and onFinishDeleteFriends is not raised, even for ids removed before the
				// failure.
				yield break;
			}

			successDeleteIDs.Add(item);
			++pointer;

			Debugger.Log(string.Format("<color=green>RemoveFriend success</color>"));
		}

		while(pointer < playfabIDs.Count) yield return null;

		// An empty input list, or no successful removal, raises nothing.
		if(successDeleteIDs.Count > 0 && onFinishDeleteFriends != null)
			onFinishDeleteFriends(successDeleteIDs);
		
	}

	/// <summary>
	/// Removes one friend and reports the outcome through onFinishDeleteFriend with either the
	/// error code or ErrorCode.None.
	/// </summary>
	public IEnumerator RunDeleteFriend(string playfabID)
	{
		Debugger.Log("delete friend");
		var param = new RemoveFriendParameter();
		param.userId = playfabID;
		
		// The filter returns false for InvalidRemoveFriendTime and true for every other error
		// code.
		var getAsync = NetworkManager.instance.SendMessage<
			IRemoveFriendAPI,RemoveFriendParameter,RemoveFriendResult>
				(param,null, null, true, 0, false, e => {
			return e.code != ErrorCode.InvalidRemoveFriendTime;
		});
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>RemoveFriend failed with error: {0}</color>", getAsync.error.message));
			if(onFinishDeleteFriend != null)
			{
				onFinishDeleteFriend(getAsync.error.code, playfabID);
			}
			yield break;
		}
		
		if(onFinishDeleteFriend != null)
		{
			onFinishDeleteFriend(ErrorCode.None, playfabID);
		}
		
		// Reads friends.Count, so the shared list must already have been set by GetFriends or
		// CacheFriendList; a null list throws here. The count is the cached one, not a fresh count
		// after removal.
		AnalyticsLogger.instance.LogFriendManagement(AnalyticsLogger.FriendAction.Remove, FriendManager.instance.friends.Count);
		Debugger.Log(string.Format("<color=green>RemoveFriend success</color>"));
	}

	/// <summary>
	/// Asks the server for random active players as friend suggestions and hands the list unchanged
	/// to onFinishRecommendFriends; errors are only logged.
	/// </summary>
	public IEnumerator RunRefreshRecommendFriend()
	{
		Debugger.Log("recommend friend");
		var param = new GetRandomActivePlayersParameter();
		// Requests three players per refresh; the loop below logs however many the server returns.
		param.count = 3;
		
		var getAsync = NetworkManager.instance.SendMessage<
			IGetRandomActivePlayersAPI,GetRandomActivePlayersParameter,GetRandomActivePlayersResult>
				(param,null, null);
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>GetRandomActivePlayers failed with error: {0}</color>", getAsync.error.message));
			yield break;
		}
		
		Debugger.Log(string.Format("<color=green>GetRandomActivePlayers success</color>"));
		
		for(int i = 0; i < getAsync.result.players.Count; ++i)
		{
			var info = getAsync.result.players[i];
			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green>");
			sb.AppendFormat("UserId: {0}\n", info.id);
			sb.AppendFormat("NickName: {0}\n", info.nickName);
			sb.AppendFormat("DuelPoint: {0}\n", info.duelPoint);
			sb.AppendFormat("IconId: {0}\n", info.iconId ?? "null");
			sb.AppendFormat("IconUrl: {0}\n", info.iconUrl ?? "null");
			sb.Append("</color>");
			
			Debugger.Log(sb.ToString());
		}

		if(onFinishRecommendFriends != null)
		{
			// The server's list is passed by reference, so handlers receive the same list object
			// the response holds.
			onFinishRecommendFriends(getAsync.result.players);
		}
	}

	/// <summary>
	/// Looks up one account by username and reports it through onFinishSearch as (true, info), or
	/// (false, null) on any error.
	/// </summary>
	public IEnumerator RunSearchFriend(string username)
	{
		Debugger.Log("search friend");
		var param = new GetAccountInfoParameter();
		param.username = username;
		
		// The filter returns false for AccountNotFound and InvalidParams, so a miss or a bad name
		// is set apart from other errors.
		var getAsync = NetworkManager.instance.SendMessage<
			IGetAccountInfoAPI,GetAccountInfoParameter,GetAccountInfoResult>
				(param,null, null, true, 0, false, e => {
			return e.code != ErrorCode.AccountNotFound && e.code != ErrorCode.InvalidParams;
		});
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			// Every error, not only the filtered ones, is reported as a plain failed search with
			// no details.
			if(onFinishSearch != null)
			{
				onFinishSearch(false, null);
			}
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>FindUserWithNickName failed with error: {0}</color>", getAsync.error.message));
			yield break;
		}
		
		Debugger.Log(string.Format("<color=green>FindUserWithNickName success</color>"));

		StringBuilder sb = new StringBuilder();
		// accountInfo holds the ids and names for each linked login; all of them are logged before
		// the event.
		var info = getAsync.result.accountInfo;

		sb.Append("<color=green>");
		sb.AppendFormat("userId: {0}\n", info.userId);
		sb.AppendFormat("userName: {0}\n", info.userName);
		sb.AppendFormat("nickName: {0}\n", info.nickName);
		sb.AppendFormat("facebookId: {0}\n", info.facebookId);
		sb.AppendFormat("facebookName: {0}\n", info.facebookName);
		sb.AppendFormat("playrealId: {0}\n", info.playrealId);
		sb.AppendFormat("playrealName: {0}\n", info.playrealName);
		sb.AppendFormat("deviceId: {0}\n", info.deviceId);
		sb.AppendFormat("deviceName: {0}\n", info.deviceName);
		sb.Append("</color>\n");
		
		Debugger.Log(sb.ToString());

		if(onFinishSearch != null)
		{
			onFinishSearch(true, info);
		}
	}

	/// <summary>
	/// Sends a friend request to playfabID and reports the outcome through onFinishAddFriend with
	/// the error code or ErrorCode.None.
	/// </summary>
	public IEnumerator RunAddFriend(string playfabID)
	{
		Debugger.Log("add friend");
		var param = new AddFriendRequestParameter();
		param.userId = playfabID;
		
		// The filter returns false for the six listed cases (request already sent, request to
		// oneself, already requested, too many requests, own list full, other player's list full)
		// and true for every other code.
		var getAsync = NetworkManager.instance.SendMessage<
			IAddFriendRequestAPI,AddFriendRequestParameter,AddFriendRequestResult>
				(param,null, null, true, 0, false, e => {
			return e.code != ErrorCode.SendRequestFriendAlreadyExit && 
				e.code != ErrorCode.SentRequsetFriendToOwn &&
					e.code != ErrorCode.AlreadyRequestMakeFriend &&
					e.code != ErrorCode.SentRequestFriendAmountExceed &&
				   e.code != ErrorCode.FriendListIsFull &&
				   e.code != ErrorCode.ThisPlayerFriendIsFull;
		});
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>AddFriendRequest failed with error: {0}</color>", getAsync.error.message));
			
			if(onFinishAddFriend != null)
			{
				onFinishAddFriend(getAsync.error.code, playfabID);
			}
			
			yield break;
		}

		// Like RunDeleteFriend, this reads friends.Count and needs the shared list to be loaded;
		// it runs before the success event.
		AnalyticsLogger.instance.LogFriendManagement(AnalyticsLogger.FriendAction.Add, FriendManager.instance.friends.Count);
		Debugger.Log(string.Format("<color=green>AddFriendRequest success</color>"));
		if(onFinishAddFriend != null)
		{
			onFinishAddFriend(ErrorCode.None, playfabID);
		}
	}
	
	/// <summary>
	/// Accepts a pending friend request by sending agree = true; RunRefuseRequest uses the same API
	/// with agree = false.
	/// </summary>
	public IEnumerator RunAgreeRequest(string playfabID)
	{
		Debugger.Log("agree request ");
		var param = new ConfirmMakeFriendParameter();
		param.userId = playfabID;
		param.agree = true;

		// The filter returns false for FriendListIsFull and ThisPlayerFriendIsFull, the two
		// full-list cases that can block accepting.
		var getAsync = NetworkManager.instance.SendMessage<
			IConfirmMakeFriendAPI,ConfirmMakeFriendParameter,ConfirmMakeFriendResult>
				(param,null, null, true, 0, false, e => {
			return e.code != ErrorCode.FriendListIsFull && 
			e.code != ErrorCode.ThisPlayerFriendIsFull;
		});
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>AgreeMakeFriend failed with error: {0}</color>", getAsync.error.message));
			
			if(onFinishAgree != null)
			{
				onFinishAgree(getAsync.error.code, playfabID);
			}
			yield break;
		}
		
		if(onFinishAgree != null)
		{
			onFinishAgree(ErrorCode.None, playfabID);
		}

		Debugger.Log(string.Format("<color=green>AgreeMakeFriend success</color>"));
	}
	
	/// <summary>
	/// Declines a pending friend request and reports through onFinishRefuse; on success it also
	/// logs an Ignore analytics event.
	/// </summary>
	public IEnumerator RunRefuseRequest(string playfabID)
	{
		Debugger.Log("refuse request");
		var param = new ConfirmMakeFriendParameter();
		param.userId = playfabID;
		param.agree = false;
		
		// No error filter is passed here, unlike in RunAgreeRequest.
		var getAsync = NetworkManager.instance.SendMessage<
			IConfirmMakeFriendAPI,ConfirmMakeFriendParameter,ConfirmMakeFriendResult>
				(param,null, null);
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>RefuseMakeFriend failed with error: {0}</color>", getAsync.error.message));
			
			if(onFinishRefuse != null)
			{
				onFinishRefuse(getAsync.error.code, playfabID);
			}

			yield break;
		}
		
		if(onFinishRefuse != null)
		{
			onFinishRefuse(ErrorCode.None, playfabID);
		}
		
		// Needs friends to be loaded, as in the add and remove paths.
		AnalyticsLogger.instance.LogFriendManagement(AnalyticsLogger.FriendAction.Ignore, FriendManager.instance.friends.Count);
		Debugger.Log(string.Format("<color=green>RefuseMakeFriend success</color>"));
	}

	/// <summary>
	/// Loads the mail list and collects the requester ids of friend-request mails for
	/// onFinishGetRequest; other mail types are skipped entirely. On error it only logs, and the
	/// event is not raised.
	/// </summary>
	public IEnumerator RunGetRequestMail()
	{
		var param = new GetMailListParameter();
		
		var getAsync = NetworkManager.instance.SendMessage<
			IGetMailListAPI, GetMailListParameter,GetMailListResult>
				(param,null, null);
		yield return StartCoroutine(getAsync);
		
		if(getAsync.hasError)
		{
			Debugger.Log(getAsync.error.code.ToString());
			Debugger.Log(string.Format("<color=red>GetMailList failed with error: {0}</color>", getAsync.error.message));
			yield break;
		}
		
		Debugger.Log(string.Format("<color=green>GetMailList success</color>"));

		List<string> requestIDs = new List<string>();
		foreach(var item in getAsync.result.mails)
		{
			// Only mails whose type equals MailType.make_friend_request are read; the enum is cast
			// to int to match the numeric type field.
			if(item.Value.type == (int)MailType.make_friend_request)
			{
				// The mail content is parsed as JSON with LitJson; the requester id is read only
				// when the RequestPlayFabId key exists, so mails without it are skipped rather
				// than throwing.
				var json = JsonMapper.ToObject(item.Value.content);
				if(json.Keys.Contains("RequestPlayFabId"))
				{
					string playfabID = (string)json["RequestPlayFabId"];
					// Null or empty ids are dropped, so the reported list holds only usable ids;
					// duplicate requests from one player are kept.
					if(!string.IsNullOrEmpty(playfabID))
					{
						requestIDs.Add(playfabID);
					}
				}

				// Logging runs for every friend-request mail, including ones that contributed no
				// id.
				var mail = item.Value;
				StringBuilder sb = new StringBuilder();
				sb.Append("<color=green>");
				sb.AppendFormat("id: {0}\n", mail.uniqueKey);
				sb.AppendFormat("type: {0}\n", mail.type);
				sb.AppendFormat("title: {0}\n", mail.title);
				sb.AppendFormat("time: {0}\n", mail.time);
				sb.AppendFormat("picked: {0}\n", mail.picked);
				sb.AppendFormat("sender: {0}\n", mail.sender);
				sb.AppendFormat("content: {0}\n", mail.content);
				sb.Append("</color>\n");
				
				Debugger.Log(sb.ToString());
			}
		}

		// Raised even when no request mails were found, with an empty list.
		if(onFinishGetRequest != null)
		{
			onFinishGetRequest(requestIDs);
		}
	}


	#endregion
}
