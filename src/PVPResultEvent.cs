using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;

// pvp结算
public class PVPResultEvent : EventBase
{
}
