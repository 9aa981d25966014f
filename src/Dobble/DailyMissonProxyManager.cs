/*
 * Sends a player's daily mission data to the server and reports back through callbacks.
 * UploadMissionStatus and GetMissionReward are coroutines: each builds a request parameter and
 * passes it to NetworkManager.SendMessage, keyed by an API interface type. Each then waits on the
 * returned enumerator and calls onFinish only when hasError is false. UploadDobbleUsedList instead
 * writes a JSON list into PlayFab user data through SafePlayFabClientAPI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dobble.Net;
using Dobble.Net.PlayFabImpl;
using PlayFab.ClientModels;
using PlayFab;
using Dobble.Net.PlayFabImpl.User;

namespace Dobble
{
	public class DailyMissonProxyManager : MonoSingleton<DailyMissonProxyManager> {

		#region Upload mission status

		/// <summary>
		/// Must be run with StartCoroutine. The inner StartCoroutine makes this coroutine resume
		/// only after the request has finished. On error it logs and ends, so onFinish runs only
		/// for a successful upload.
		/// </summary>
		public IEnumerator UploadMissionStatus(DailyMissionsStatus dailyMissionStatus, Callback onFinish)
		{
            Debugger.Log("UploadMission begin");
			UploadDailyMissionStatusParameter param = new UploadDailyMissionStatusParameter ();
			param.dailyMissionStatus = dailyMissionStatus;
			var async = MonoSingleton<NetworkManager>.instance.SendMessage<IUploadDailyMissionStatusInfo, UploadDailyMissionStatusParameter, UploadDailyMissionStatusResult>(param);
			yield return StartCoroutine(async);
			if (async.hasError) {
                Debugger.Log(string.Format("<color=green>UploadMission fail!!!</color>"));
                yield break;
			}
            Debugger.Log(string.Format("<color=green>UploadMission success</color>"));
            if (onFinish != null) {
                onFinish();
            }
        }	

		#endregion

		#region Get reward
		
		public IEnumerator GetMissionReward(string missionID, bool isProgressReward, List<ItemInfo> rewardList, Callback<MailInfo,DailyMissionsStatus> onFinish)
        {
            Debugger.Log("UploadMission begin");
            GetDailyMissionRewardParameter param = new GetDailyMissionRewardParameter();
            param.MissionID = missionID;
            param.rewardItems = rewardList;
            param.isProgressReward = isProgressReward;
            // The result carries the mail and the updated mission status, and both go to onFinish.
            // On error neither is read and onFinish is not called.
            var async = MonoSingleton<NetworkManager>.instance.SendMessage<IGetDailyMissionRewardAPI, GetDailyMissionRewardParameter, GetDailyMissionRewardResult>(param);
            yield return StartCoroutine(async);
            if (async.hasError)
            {
                Debugger.Log(string.Format("<color=green>GetMissionReward fail!!!</color>"));
                yield break;
            }
            Debugger.Log(string.Format("<color=green>GetMissionReward success</color>"));
            if (onFinish != null)
            {
                onFinish(async.result.mailInfo, async.result.status);
            }
        }
		#endregion

		#region Eqiup and Swap Dobble used record
		
		public void UploadDobbleUsedList(List<string> dobbles, Callback onFinish)
        {
            UpdateUserDataRequest updateUserDataRequest = new UpdateUserDataRequest();
            updateUserDataRequest.Data = new Dictionary<string, string>();
            // The list is serialized, parsed back into JsonData and serialized again, and that
            // text is stored under the user-data key DobbleUsedRecord. A failed request only logs,
            // so onFinish runs only on success.
            updateUserDataRequest.Data["DobbleUsedRecord"] = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(dobbles)).ToJson();
            Dobble.Net.PlayFabImpl.Game.SafePlayFabClientAPI.UpdateUserData(updateUserDataRequest, (result)=>{
                if (onFinish != null) {
                    onFinish();
                }
            }, (error)=>{
                Debugger.Log(string.Format("<color=red>UploadDobbleUsed fail!!!</color>"));
			}, "IUploadDobbleUsedList");
		}
		#endregion
	}
}
