/*
 * Empty UIBase subclass for the duel scene; it adds no members.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISceneDuel : UIBase
{
}
