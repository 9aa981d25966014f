/*
 * Reaches the friends scene through UIManager by the name "UISceneFriend": the component is
 * fetched on first use and cached, and Quit closes that scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendController : MonoSingleton<FriendController>
{
    private UISceneFriends _uiSceneFriend;
    public UISceneFriends uiSceneFriend
    {
        get
        {
            if(_uiSceneFriend == null)
            {
                _uiSceneFriend = MonoSingleton<UIManager>.instance.GetUIComponent<UISceneFriends>("UISceneFriend");
            }

            return _uiSceneFriend;
        }
    }

    public void Quit()
    {
        MonoSingleton<UIManager>.instance.Close("UISceneFriend");
    }
}
