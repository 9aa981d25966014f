/*
 * Event subclass carrying the reward ID of a battle result.
 */
using UnityEngine;

public class BattleResultEvent : EventBase
{
	public const string eventName = "BattleResultEvent";
	public int rewardID;

	public BattleResultEvent()
	{
	}
}
