using UnityEngine;

// The friend screen's message tab: friend requests and gifts.
public class UIPanelFriendMessage : MonoBehaviour
{
    public static bool IsInitEnd;
}
