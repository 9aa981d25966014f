/*
 * Runs scripted tutorial actions as public static methods. Most take a string array whose order
 * and count form each action's contract: floats are parsed with the invariant culture, bools with
 * bool.Parse and enums with Enum.Parse. Nearly every action forwards to a singleton such as
 * TutorialManager, BattleManager, DobbleInBattle or UIManager. The class itself keeps only static
 * flags that other systems read and coroutine handles shared by matching Start/Stop pairs. Timed
 * or polling work runs as coroutines started on the TutorialManager instance, so it stops if that
 * component's object is disabled or destroyed. Longer flows chain network requests, profile saves
 * and dialogs, such as skipping the tutorial, claiming its reward mail, and showing dobbles
 * collected through the DobbleUnlocked event.
 */
#region Using
using Dobble.Net;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;
using Time = UnityEngine.Time;

#endregion

public class TutorialActions
{
    /// <summary>
    /// Set to true by SetupBotForDuelTutorial; nothing in this class sets it back to false.
    /// </summary>
    public static bool isDuelTutorial = false;
    /// <summary>
    /// False while SkipTutorialAction waits for asset bundles and the skip reward; set back to true
    /// once GetSkipReward returns, whether the request failed or not.
    /// </summary>
    public static bool isRewardBack = true;

    /// <summary>
    /// Handle of the pending DelayedTriggerConditionalTutorials run, kept so a newer call can
    /// cancel it; it stays set after that run ends.
    /// </summary>
    private static Coroutine triggerHandler = null;
    public static bool isArenaStarAdded = false;

    /// <summary>
    /// Written only through SetupTrickSymbolAutoHide, which takes a bool rather than a string
    /// array.
    /// </summary>
    public static bool isTrickSymbolAutoHide = false;
    /// <summary>
    /// Written by GetSkipReward and read by SkipTutorialAction after it has waited for
    /// GetSkipReward, so the caller sees the request's outcome; null until the first skip.
    /// </summary>
    private static AsyncResult<SkipTutorialParameter, SkipTutorialResult, NetError> skipTutorialResult = null;

    /// <summary>
    /// Becomes true when RewardNordadexDobble has nothing to grant, or when its process ends on
    /// either success or error.
    /// </summary>
    public static bool givingNordadexDobbleFinished = false;

    /// <summary>
    /// Handles of the running monitors, so each Stop method can stop exactly the coroutine its
    /// Start method launched; a second Start overwrites the stored handle.
    /// </summary>
    private static Coroutine dobbleSkillMonitorHandler = null;
    private static Coroutine singgleMonitorHandler = null;

    #region Base Actions
    //跳过当前教学步骤
    public static void SkipCurrentStep()
    {
        MonoSingleton<TutorialManager>.instance.SkipCurrentStep();
    }
    //指定跳转目标步骤
    public static void SkipToStep(string[] parameters)
    {
        // Needs exactly one argument, the target step index; other counts return silently, and
        // int.Parse throws on non-numeric text.
        if (parameters.Length != 1) return;

        int targetStepIndex = int.Parse(parameters[0]);
        MonoSingleton<TutorialManager>.instance.SkipToStep(targetStepIndex);
    }
    //保存为教学步骤的存档点
    public static void SaveAsCheckpoint()
    {
        MonoSingleton<TutorialManager>.instance.SaveCurrentProgress();
    }
    //保存当前教学ID和存档点位置
    public static void SaveCheckpoint(string[] parameters)
    {
        // Arguments are tutorial ID then step ID, e.g. ["3","5"] records tutorial 3 at step 5;
        // Convert.ToInt32 uses the current culture.
        if (parameters.Length != 2) return;
        TutorialProgressRecorder.UpdateInProgressTutorial(System.Convert.ToInt32(parameters[0]), System.Convert.ToInt32(parameters[1]));
    }

    //将指定ID的教学标记完成
    public static void MarkAsCompleted(string[] parameters)
    {
        // Only parameters[0] is used, and the unload flag is always true here; an empty array
        // throws.
        bool isUnload = true;
        TutorialProgressRecorder.UpdateProgress(int.Parse(parameters[0]), isUnload);
    }

    public static void SyncProgress()
    {
        TutorialProgressRecorder.SyncProgress();
    }

    //停止当前的教学，后续教学将不会有自动开始的任何可能性
    public static void StopTutorial()
    {
        // Passes false, while StopTutorialIfPVELevelCompleted makes the same call with true.
        MonoSingleton<TutorialManager>.instance.StopTutorial(false);
    }

    //跳转到指定画面, CHALLENGE:挑战 ARENA:竞技场 EVENT:活动 SHOP:商店 
    public static void GotoScreen(string[] parameters)
    {
        // Enum.Parse is case-sensitive and throws on unknown names; valid names other than the
        // four handled below parse but do nothing.
        AnalyticsLogger.EScreenType screenType = (AnalyticsLogger.EScreenType)System.Enum.Parse(
            typeof(AnalyticsLogger.EScreenType), parameters[0]);

        switch (screenType)
        {
            case AnalyticsLogger.EScreenType.CHALLENGE:
                // SendMessage calls the named method by string on the main menu's GameObject;
                // DontRequireReceiver means a missing or renamed handler does nothing and raises
                // no error.
                MonoSingleton<UIManager>.instance.GetUIComponent<UISceneMainMenu>("UISceneMainMenu").SendMessage("OnClickStory", SendMessageOptions.DontRequireReceiver);
                break;
            case AnalyticsLogger.EScreenType.ARENA:
                MonoSingleton<UIManager>.instance.GetUIComponent<UISceneMainMenu>("UISceneMainMenu").SendMessage("OnClickDuel", SendMessageOptions.DontRequireReceiver);
                break;
            case AnalyticsLogger.EScreenType.EVENT:
                MonoSingleton<UIManager>.instance.GetUIComponent<UISceneMainMenu>("UISceneMainMenu").SendMessage("OnClickEvents", SendMessageOptions.DontRequireReceiver);
                break;
            case AnalyticsLogger.EScreenType.SHOP:
                MonoSingleton<UIManager>.instance.GetUIComponent<UISceneMainMenu>("UISceneMainMenu").SendMessage("OnClickShop", SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    //设置GameObject是否可见 [路径名] [可见状态]
    public static void SetActive(string[] parameters)
    {
        // Arguments are object path and visibility; bool.Parse accepts "true"/"false" in any case
        // and throws on other text. A path that finds nothing is skipped silently.
        if (parameters.Length != 2) return;
        GameObject targetGO = GameObjectFinder.Find(parameters[0], true);

        if (targetGO != null)
        {
            targetGO.SetActive(bool.Parse(parameters[1]));
        }
    }

    //设置GameObject的局部坐标 [路径名] [x] [y] [z]
    public static void SetLocalPosition(string[] parameters)
    {
        if (parameters.Length != 4) return;
        GameObject targetGO = GameObjectFinder.Find(parameters[0], true);

        if (targetGO != null)
        {
            // localPosition is relative to the parent, unlike SetPosition below, which writes
            // world space; the invariant culture makes "1.5" parse the same on every device
            // locale.
            targetGO.transform.localPosition = new Vector3(float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[3], System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    //设置GameObject的绝对坐标 [路径名] [x] [y] [z]
    public static void SetPosition(string[] parameters)
    {
        if (parameters.Length != 4) return;
        GameObject targetGO = GameObjectFinder.Find(parameters[0], true);

        if (targetGO != null)
        {
            targetGO.transform.position = new Vector3(float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[3], System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    //解析GameObject上的组件的字段或属性路径 [路径名] [组件名] [属性或字段路径] [值]
    public static void SetValue(string[] parameters)
    {
        // Arguments are object path, component type name, dotted member path and value text; any
        // arguments after the fourth are ignored.
        if (parameters.Length < 4) return;
        GameObject targetGO = GameObjectFinder.Find(parameters[0], true);

        if (targetGO != null)
        {
            // GetComponent(string) matches the component by its type name.
            Component comp = targetGO.GetComponent(parameters[1]);
            if (comp == null)
            {
                Debug.LogError("Failed to find component " + parameters[1] + " in " + parameters[0] + ".");
                return;
            }

            //解析复合属性+字段
            string[] subParameters = parameters[2].Split('.');
            // currObject walks the dotted path from the component. For "settings.speed", the
            // member settings is read from the component first, then speed is written on the
            // object it returned.
            object currObject = comp;

            for (int i = 0; i < subParameters.Length; i++)
            {
                string currParameter = subParameters[i];

                // Every segment except the last is only read, to step one object deeper; only the
                // final segment is assigned.
                if (i != subParameters.Length - 1)
                {
                    //寻找字段
                    FieldInfo currFieldInfo = currObject.GetType().GetField(currParameter, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);


                    // Fields are tried before properties at each step, and public, non-public,
                    // instance and static members all match.
                    if (currFieldInfo != null)
                    {
                        currObject = currFieldInfo.GetValue(currObject);
                        continue;
                    }

                    //寻找属性
                    PropertyInfo currPropertyInfo = currObject.GetType().GetProperty(parameters[2], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

                    if (currPropertyInfo != null)
                    {
                        currObject = currPropertyInfo.GetGetMethod().Invoke(currObject, new object[] { System.Convert.ChangeType(parameters[3], currPropertyInfo.DeclaringType) });
                        continue;
                    }

                    //如果找不到字段和属性，打印出错
                    Debug.LogError("Failed to find " + currParameter + ".");
                    // An unresolved middle segment stops the walk, and nothing is written.
                    return;
                }
                else
                {
                    //设置最后一段的字段
                    FieldInfo lastFieldInfo = currObject.GetType().GetField(currParameter, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

                    if (lastFieldInfo != null)
                    {
                        // Convert.ChangeType with the invariant culture turns the text into the
                        // field's type, e.g. "0.25" into 0.25f for a float field; only
                        // IConvertible targets such as numbers, bool and string convert, and other
                        // types throw.
                        lastFieldInfo.SetValue(currObject, System.Convert.ChangeType(parameters[3], lastFieldInfo.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                        return;
                    }

                    //设置最后一段的属性
                    PropertyInfo lastPropertyInfo = currObject.GetType().GetProperty(currParameter, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

                    if (lastPropertyInfo != null)
                    {
                        // Same conversion for a property; the null argument means the property
                        // takes no index.
                        lastPropertyInfo.SetValue(currObject, System.Convert.ChangeType(parameters[3], lastPropertyInfo.PropertyType, System.Globalization.CultureInfo.InvariantCulture), null);
                        return;
                    }

                    // Neither a field nor a property matched the final segment, so nothing
                    // changes.
                    Debug.LogError("Failed to find " + currParameter + ".");
                    return;
                }
            }
        }
        else
        {
            Debug.LogError("Failed to find GameObject " + parameters[0] + ".");
        }
    }

    //重定向指定UI的Button事件。 [路径名] [要替换的方法名]
    public static void RedirectClickHandler(string[] parameters)
    {
        // Argument 0 is the button path; each later argument names a method of this class. Runtime
        // listeners are removed even when no method names follow; RemoveAllListeners leaves
        // persistent Inspector listeners in place.
        if (parameters.Length < 1) return;
        GameObject targetGO = GameObjectFinder.Find(parameters[0], true);

        if (targetGO != null)
        {
            Button targetButton = targetGO.GetComponent<Button>();

            if (targetButton != null)
            {
                targetButton.onClick.RemoveAllListeners();

                foreach (string methodName in parameters.Skip(1))
                {
                    // Only public static methods of this class are found, by exact name, and names
                    // not found are skipped. Invoke passes no arguments, so only parameterless
                    // actions such as HideMask or SkipCurrentStep can be bound.
                    MethodInfo mi = typeof(TutorialActions).GetMethod(methodName, BindingFlags.Static | BindingFlags.Public);

                    if (mi != null)
                    {
                        targetButton.onClick.AddListener(delegate { mi.Invoke(null, null); });
                    }
                }
            }
        }
    }

    public static void EnterPVELevel1001()
    {
    }

    public static void RebindHandler()
    {
        // Reads the main menu's private _btnStory field and private OnClickStory method by
        // reflection, then makes that method the button's only runtime listener. Renaming either
        // member makes GetField or GetMethod return null here.
        UISceneMainMenu scene = MonoSingleton<UIManager>.instance.GetUIComponent<UISceneMainMenu>("UISceneMainMenu");
        FieldInfo field = scene.GetType().GetField("_btnStory", BindingFlags.NonPublic | BindingFlags.Instance);
        Button targetButton = field.GetValue(scene) as Button;

        targetButton.onClick.RemoveAllListeners();

        MethodInfo mi = scene.GetType().GetMethod("OnClickStory", BindingFlags.NonPublic | BindingFlags.Instance);
        targetButton.onClick.AddListener(delegate { mi.Invoke(scene, null); });
    }

    //挖空高亮Mask上的符号 [外框宽] [外框高] [延迟]
    public static void SetupMaskOnHint(string[] parameters)
    {
        // Arguments are width, height and delay. The mask centre is the hint symbol's world
        // position times 100, e.g. x 1.25 becomes 125, and the final flag is always "true".
        float widthOffset = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
        float heightOffset = float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
        float delay = float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture);

        Symbol hintSymbol = GetHintSymbol();
        MonoSingleton<TutorialManager>.instance.SetupMask(hintSymbol.gameObject.transform.position.x * 100, hintSymbol.gameObject.transform.position.y * 100, widthOffset, heightOffset, delay, "true");
    }

    //挖空高亮CircleMask上的符号 [外框宽] [外框高] [延迟]
    public static void SetupCircleMaskOnHint(string[] parameters)
    {
        float widthOffset = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
        float heightOffset = float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
        float delay = float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture);

        Symbol hintSymbol = GetHintSymbol();
        MonoSingleton<TutorialManager>.instance.SetupCircleMask(hintSymbol.gameObject.transform.position.x * 100, hintSymbol.gameObject.transform.position.y * 100, widthOffset, heightOffset, delay, "true");
    }

    //挖空高亮Mask上的Trick符号 [外框宽] [外框高] [延迟]
    public static void SetupMaskOnTrickSymbol(string[] parameters)
    {
        float widthOffset = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
        float heightOffset = float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
        float delay = float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture);

        // Same as SetupMaskOnHint, but centred on the trick symbol that GetTrickGO finds.
        GameObject trickGO = GetTrickGO();
        MonoSingleton<TutorialManager>.instance.SetupMask(trickGO.transform.position.x * 100, trickGO.transform.position.y * 100, widthOffset, heightOffset, delay, "true");
    }

    // 高亮区域
    public static void ShowMask()
    {
        MonoSingleton<TutorialManager>.instance.ShowMask();
    }

    // 高亮区域
    public static void ShowMaskWithDelay(string[] parameters)
    {
        // The delay is parsed now and the wait runs as a coroutine on TutorialManager.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedShowMask(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedShowMask(float delay)
    {
        // WaitForSeconds counts scaled time, so after SetTimeScale with "0.001" a 1 second delay
        // lasts about 1000 real seconds.
        yield return new WaitForSeconds(delay);

        //延迟高亮区域
        MonoSingleton<TutorialManager>.instance.ShowMask();
    }

    //取消高亮区域
    public static void HideMask()
    {
        MonoSingleton<TutorialManager>.instance.HideMask();
    }

    //取消高亮区域
    public static void HideMaskWithDelay(string[] parameters)
    {
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedHideMask(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedHideMask(float delay)
    {
        yield return new WaitForSeconds(delay);

        //延迟取消高亮区域
        MonoSingleton<TutorialManager>.instance.HideMask();
    }

    //设置Mask区域位置起点和宽高[起点位置x] [起点位置y] [宽] [高]
    public static void SetupMask(string[] parameters)
    {
        // Four arguments (x, y, width, height) use a 1 second delay and "true" as the final flag;
        // five also give the delay; six also give the flag text. Any other count does nothing.
        if (parameters.Length == 4)
        {
            MonoSingleton<TutorialManager>.instance.SetupMask(System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture),
                                                          System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), 1f, "true");
        }
        else if (parameters.Length == 5)
        {
            MonoSingleton<TutorialManager>.instance.SetupMask(System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture),
                                                              System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[4], System.Globalization.CultureInfo.InvariantCulture), "true");
        }
        else if(parameters.Length == 6)
        {
            MonoSingleton<TutorialManager>.instance.SetupMask(System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture),
                                                              System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[4], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToString(parameters[5]));             
        }
    }

    //设置CircleMask区域位置起点和宽高[起点位置x] [起点位置y] [宽] [高]
    public static void SetupCircleMask(string[] parameters)
    {
        // Takes the same first five values as the five-argument SetupMask, and the fifth, the
        // delay, must always be present.
        MonoSingleton<TutorialManager>.instance.SetupCircleMask(System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture),
            System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[4], System.Globalization.CultureInfo.InvariantCulture), "true");
    }

    //设置对话气泡的右侧文字的UI图片 [Sprite名称] [左边距(x)] [上边距(y)] [右边距(z)] [下边距(w)]
    public static void SetForeground(string[] parameters)
    {
        // Needs exactly five arguments; the four numbers become the Vector4 in x, y, z, w order.
        // The monitors below clear the bubble by passing an empty sprite name with a zero rect.
        if (parameters.Length != 5) return;

        string sprite = parameters[0];
        Vector4 rect = new Vector4(System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture),
                                    System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[4], System.Globalization.CultureInfo.InvariantCulture));

        MonoSingleton<TutorialManager>.instance.SetForeground(sprite);
        MonoSingleton<TutorialManager>.instance.SetForegroundRect(rect);
    }

    //设置对话气泡的右侧文字的UI图片的随附参数 [Sprite名称] [左边距(x)] [上边距(y)] [右边距(z)] [下边距(w)] [延迟(倒计时/秒)]
    public static void SetForegroundWithDelay(string[] parameters)
    {
        if (parameters.Length != 6) return;

        string sprite = parameters[0];
        Vector4 rect = new Vector4(System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture),
                                   System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[4], System.Globalization.CultureInfo.InvariantCulture));
        float delay = System.Convert.ToSingle(parameters[5], System.Globalization.CultureInfo.InvariantCulture);

        // Sprite and rect are parsed before the wait, so bad arguments throw at call time rather
        // than after the delay.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedSetForeground(sprite, rect, delay));
    }

    private static IEnumerator DelayedSetForeground(string sprite, Vector4 rect, float delay)
    {
        yield return new WaitForSeconds(delay);

        //延迟设置对话
        MonoSingleton<TutorialManager>.instance.SetForeground(sprite);
        MonoSingleton<TutorialManager>.instance.SetForegroundRect(rect);
    }

    //设置对话气泡的右侧文字的UI文本 [文本名称] [左边距(x)] [上边距(y)] [右边距(z)] [下边距(w)]
    public static void SetContent(string[] parameters)
    {
        if (parameters.Length != 5) return;

        // parameters[0] is a localization key, and the looked-up text is what gets displayed.
        string content = LocalizationManager.Get(parameters[0]);
        Vector4 rect = new Vector4(System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture),
                                    System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[4], System.Globalization.CultureInfo.InvariantCulture));

        MonoSingleton<TutorialManager>.instance.SetContent(content);
        MonoSingleton<TutorialManager>.instance.SetContentRect(rect);
    }

    //设置对话气泡的右侧文字的UI文本的随附参数 [文本名称] [左边距(x)] [上边距(y)] [右边距(z)] [下边距(w)] [延迟(倒计时/秒)]
    public static void SetContentWithDelay(string[] parameters)
    {
        if (parameters.Length != 6) return;

        string content = LocalizationManager.Get(parameters[0]);
        Vector4 rect = new Vector4(System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture),
                                   System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle(parameters[4], System.Globalization.CultureInfo.InvariantCulture));
        float delay = System.Convert.ToSingle(parameters[5], System.Globalization.CultureInfo.InvariantCulture);

        // The key is resolved before the delay, so the text reflects the language active when the
        // action runs.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedSetContent(content, rect, delay));
    }

    private static IEnumerator DelayedSetContent(string content, Vector4 rect, float delay)
    {
        yield return new WaitForSeconds(delay);

        //延迟设置对话
        MonoSingleton<TutorialManager>.instance.SetContent(content);
        MonoSingleton<TutorialManager>.instance.SetContentRect(rect);
    }

    //设置对话气泡的背景图是否要描边黑边[是否描边]
    public static void SetContentOutline(string[] parameters)
    {
        // Takes one bool argument; the monitors pass "false".
        MonoSingleton<TutorialManager>.instance.SetContentOutline(bool.Parse(parameters[0]));
    }

    //进入教学关卡
    public static void EnterTutorialLevel(string[] parameters)
    {
        // The level index is derived from the first tutorial mission's ID. Example: if that
        // missionId is 1001, the base is 1000, and level 1003 gives 1003 % 1000 - 1 = 2, the third
        // tutorial level.
        int levelIdBase = PVEDataManager.instance.tutorialLevelList[0].missionId - 1;
        int levelId = int.Parse(parameters[0]);
        int levelIndex = levelId % levelIdBase - 1;
        // Without a second argument the literal "NULL" is passed on to GenerateBlankDobble.
        string dobbleID = parameters.Length > 1 ? parameters[1] : "NULL";

        BattleManager.Instance.battleData = PVEDataManager.instance.tutorialLevelList[levelIndex];
        StartPVELevel(BattleManager.Instance.battleData, dobbleID);
        // Cleared after the level has been started.
        TutorialConditions.IsReadyToNextTutorial = false;
    }

    private static void StartPVELevel(BattleData battleData, string dobbleID)
    {
        // Not enough energy
        if (UserProfile.current.gameInfo.energy < battleData.cost &&
            MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1)
        {
            // Energy counts as short only when it is below the cost and GetUnlimtedEnergyTimeLeft
            // returns -1. E.g. energy 3, cost 5 and no unlimited time opens the buy dialog, and
            // the level does not start.
            UIDialogBuyEnergy.ShowDialog();
            return;
        }

        // Open the main page
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.BATTLE_SCENE;
        // The logged navigation goes from CHALLENGE to BATTLE_SCENE with TUTORIAL as the action,
        // matching the TopScreenType set just before.
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.CHALLENGE,
        AnalyticsLogger.EScreenType.BATTLE_SCENE, AnalyticsLogger.ENavActionType.TUTORIAL);
        MonoSingleton<UIManager>.instance.Close("UISceneMainMenu");

        // Open the game
        MonoSingleton<GameManager>.instance.battleSession.SetActive(true);
        // Battle dobbles are set up before the game mode starts: init, choose, blank dobble from
        // dobbleID, then the boss from battleData.
        MonoSingleton<DobbleInBattle>.instance.InitDobbleInBattle();
        MonoSingleton<DobbleInBattle>.instance.SetDobbleInBattleWithChoice();
        MonoSingleton<DobbleInBattle>.instance.GenerateBlankDobble(dobbleID);
        MonoSingleton<DobbleInBattle>.instance.SetBossInBattle(battleData);

        AnalyticsLogger.EMatchType matchType = MonoSingleton<AnalyticsLogger>.instance.GetMatchType(BattleManager.Instance.battleData);

        // Fractional battle settings are logged as int(value × 100), which truncates, e.g. 0.355
        // is logged as 35.
        MonoSingleton<AnalyticsLogger>.instance.LogMatchStartEvent(
            MonoSingleton<AnalyticsLogger>.instance.GetSessionId("MatchStart"),
            "Tutorial_" + BattleManager.Instance.battleData.level.ToString(),
            1, 0,
            AnalyticsLogger.ELaunchMatchMethod.PVE_MAP_SELECT,
            true, // tutorial
            matchType,
            (int)(BattleManager.Instance.battleData.percentHave2Matchable * 100),
            (int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100),
            (int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100),
            BattleManager.Instance.battleData.poolSize,
            BattleManager.Instance.battleData.upCardSymbolNum,
            BattleManager.Instance.battleData.difficultAngleMin,
            BattleManager.Instance.battleData.difficultAngleMax,
            (int)(BattleManager.Instance.battleData.difficultSizeMin * 100),
            (int)(BattleManager.Instance.battleData.difficultSizeMax * 100),
            UserProfileManager.instance.energy,
            BattleManager.Instance.battleData.cost,
            "not_applicable", "not_applicable", false);

        // 根據關卡選擇遊戲模式
        if (battleData.limitationTime > 0)
        {
            // A time limit selects AI_PVP when aiPveSimDuelpoint is positive, otherwise
            // TIME_CHALLENGE; a step limit alone selects STEP_BY_STEP. With neither limit no mode
            // starts, but the energy deduction that follows still runs.
            if (battleData.aiPveSimDuelpoint > 0)
            {
                BattleManager.Instance.StartGame(EGameMode.AI_PVP, EBattleType.PVE_MISSION);
            }
            else
            {
                BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVE_MISSION);
            }
        }
        else if (battleData.limitationStep > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVE_MISSION);
        }

        // UseEnergy
        MonoSingleton<EnergyManager>.instance.UseEnergy(battleData.cost);
    }

    //結束教學關卡 
    public static void EndPVELevel()
    {
        (BattleManager.Instance.currentGameModeEntity as DobbleGameModeTimeChallenge).timeCountDowner.SetZero();
    }

    //指定關鍵畫面，背後持續判斷是否出現，如果出現，則跳到下一步教學
    public static void SkipCurrentStepForScreen(string[] parameters)
    {
        // Each argument is a screen name. The coroutine skips the step once, the first time the
        // top screen's enum name exactly equals any of them; it is not tracked, so it keeps
        // polling until that happens.
        Debug.Log("-----------SkipCurrentStepForScreen-----------" + Time.time);
        MonoSingleton<TutorialManager>.instance.StartCoroutine(CoroutineSkipCurrentStepForScreen(parameters));
    }

    private static IEnumerator CoroutineSkipCurrentStepForScreen(string[] parameters)
    {
        while (true)
        {
            string currentScreen = MonoSingleton<UIManager>.instance.TopScreenType.ToString();

            if (parameters.Contains(currentScreen))
            {
                Debug.Log("-----------SkipCurrentStep-----------" + Time.time);
                SkipCurrentStep();
                break;
            }

            // Checks once per frame.
            yield return null;
        }
    }

    //暫停關卡計時器
    public static void FreezeLevelTimer()
    {
        // Speed 0 halts the match countdown and hides its UI; in AI_PVP the AI's own countdown is
        // frozen as well.
        UIGamePlayControl.Instance.uiCountdown.gameObject.SetActive(false);
        BattleManager.Instance.currentGameModeEntity.timeCountDowner.SetCustomSpeed(0);

        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
        {
            (BattleManager.Instance.currentGameModeEntity as DobbleGameModeAiPVP).aiTimeCountDowner.SetCustomSpeed(0);
        }
    }

    //暫停關卡計時器 （不關閉計時器UI）
    public static void FreezeLevelTimerNoHide()
    {
        // Same freeze, but leaves the countdown display visible.
        BattleManager.Instance.currentGameModeEntity.timeCountDowner.SetCustomSpeed(0);

        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
        {
            (BattleManager.Instance.currentGameModeEntity as DobbleGameModeAiPVP).aiTimeCountDowner.SetCustomSpeed(0);
        }
    }

    //恢復關卡計時器
    public static void RecoverLevelTimer()
    {
        // Restores speed 1 rather than any custom speed that was set before the freeze.
        BattleManager.Instance.currentGameModeEntity.timeCountDowner.SetCustomSpeed(1);
        UIGamePlayControl.Instance.uiCountdown.gameObject.SetActive(true);

        if (BattleManager.Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
        {
            (BattleManager.Instance.currentGameModeEntity as DobbleGameModeAiPVP).aiTimeCountDowner.SetCustomSpeed(1);
        }
    }

    //顯示設置 SHOW_ONE/SHOW_TWO/SHOW_BOTH/SHOW_NONE
    public static void SetupHintDisplayType(string[] parameters)
    {
        // Enum.Parse is case-sensitive; GetHintSymbol reacts only to LEAST and MOST, and other
        // values keep the controller's matchIndex.
        HintType hintType = (HintType)System.Enum.Parse(
            typeof(HintType), parameters[0]);

        BattleManager.Instance.cardController.hintType = hintType;
    }

    //提示的出现需要思考的时间
    public static void SetupHintDisplayDelay(string[] parameters)
    {
        // Classic battles use a separate card controller, so the thinking time goes to whichever
        // one the battle data selects.
        if(!BattleManager.Instance.battleData.isClassic)
        {
            BattleManager.Instance.cardController.thinkingTime = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            BattleManager.Instance.cardControllerClassic.thinkingTime = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    // 显示箭头指向提示
    public static void ShowArrowOnHint()
    {
        Symbol hintSymbol = GetHintSymbol();
        // Passes direction 0, outside the 1–4 values listed for ShowArrow.
        MonoSingleton<TutorialManager>.instance.ShowArrow(hintSymbol.gameObject.transform.position, 0);
    }

    //显示左侧特效，左边距[目标X] [目标Y] [方向] , 其中方向：1->左，2->右，3->上，4->下
    public static void ShowArrow(string[] parameters)
    {
        // Arguments are x, y and direction; z is fixed at 0.
        MonoSingleton<TutorialManager>.instance.ShowArrow(new Vector3(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture), 0), float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture));
    }

    //隐藏左侧特效
    public static void HideArrow()
    {
        MonoSingleton<TutorialManager>.instance.HideArrow();
    }

    //显示左侧特效，左边距[目标X] [目标Y] [方向] [延迟] , 其中方向：1->左，2->右，3->上，4->下
    public static void ShowArrowWithDelay(string[] parameters)
    {
        // Arguments are x, y, direction and delay; all are parsed before the wait.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedShowArrow(new Vector3(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture), 0), float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[3], System.Globalization.CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedShowArrow(Vector3 position, float direction, float delay)
    {
        yield return new WaitForSeconds(delay);

        //延迟显示箭头
        MonoSingleton<TutorialManager>.instance.ShowArrow(position, direction);
    }

    //隐藏左侧特效，左边距[延迟]
    public static void HideArrowWithDelay(string[] parameters)
    {
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedHideArrow(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedHideArrow(float delay)
    {
        yield return new WaitForSeconds(delay);

        //延迟隐藏箭头
        MonoSingleton<TutorialManager>.instance.HideArrow();
    }

    //显示手势[目标X] [目标Y] [可点击]
    public static void ShowDobbleHand(string[] parameters)
    {
        // Arguments are x, y and a clickable flag; z is fixed at 0.
        MonoSingleton<TutorialManager>.instance.ShowHand(new Vector3(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture), 0), bool.Parse(parameters[2]));
    }
    // 隐藏手势
    public static void HideDobbleHand()
    {
        MonoSingleton<TutorialManager>.instance.HideHand();
    }

    // 显示手势在提示词上
    public static void ShowDobbleHandOnHint(string[] parameters)
    {
        Symbol hintSymbol = GetHintSymbol();
        Vector3 position = hintSymbol.gameObject.transform.position;
        // The hand sits 0.5 world units below the hint symbol, e.g. a symbol at (1, 2) puts the
        // hand at (1, 1.5).
        Vector3 handPosition = new Vector3(position.x, position.y - 0.5f, position.z);
        MonoSingleton<TutorialManager>.instance.ShowHand(handPosition, bool.Parse(parameters[0]));
    }

    // 显示手势在Trick上
    public static void ShowDobbleHandOnTrick(string[] parameters)
    {

        // Takes one argument, the clickable flag; with no trick symbol on the card only a log line
        // is written.
        GameObject targetGO = GetTrickGO();

        if (targetGO != null)
        {
            Vector3 position = targetGO.transform.position;
            Vector3 handPosition = new Vector3(position.x, position.y - 0.5f, position.z);

            MonoSingleton<TutorialManager>.instance.ShowHand(handPosition, bool.Parse(parameters[0]));
        }
        else
        {
            Debugger.Log("Action :: ShowDobbleHandOnTrick, targetGO == null");
        }
    }

    public static GameObject GetTrickGO()
    {
        GameObject trickGO = null;
        // Searches only symbolListB and returns the first symbol whose ID equals the trick ID, or
        // null if there is none.
        foreach (GameObject symbolGO in BattleManager.Instance.cardController.symbolListB)
        {
            if (symbolGO.GetComponent<Symbol>().symbolID == TrickManagerPVP.TRICK_SYMBOL_ID)
            {
                trickGO = symbolGO;
                break;
            }
        }

        return trickGO;
    }

    //固定手牌符號
    public static void SetupCardLayout(string[] parameters)
    {
        // Arguments after the first are symbol IDs, in order, e.g. ["TOP","3","7"] fixes the top
        // card to [3, 7].
        List<int> fixedList = new List<int>();
        for (int i = 1; i < parameters.Length; ++i)
        {
            fixedList.Add(int.Parse(parameters[i]));
        }

        // Comparison is exact and case-sensitive; any first argument other than TOP or BOTTOM sets
        // the AI card's list. The lists are static fields on CardController.
        if (parameters[0] == "TOP")
            CardController.symbolListForTopCard = fixedList;
        else if (parameters[0] == "BOTTOM")
            CardController.symbolListForBottomCard = fixedList;
        else
            CardController.symbolListForAICard = fixedList;
    }

    public static void SelectDobbleInStory(string[] parameters)
    {
    }

    //方技监听器 [duration] [interval]
    public static void StartDobbleSkillMonitor(string[] parameters)
    {
        // Arguments are duration then interval, in seconds measured on unscaled time.
        dobbleSkillMonitorHandler = MonoSingleton<TutorialManager>.instance.StartCoroutine(DobbleSkillMonitor(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DobbleSkillMonitor(float duration, float interval)
    {
        // Only the first skill controller is watched; with none the coroutine ends at once.
        if (UIManagerForBattle.Instance.uiDobbleInbattle.dobbleSkillCtrlList.Count > 0)
        {
            //现在只有一个多宝的一方技
            UIDobbleSkillInBattle skill = UIManagerForBattle.Instance.uiDobbleInbattle.dobbleSkillCtrlList[0];

            // The outer loop repeats once per cast: wait out COOLING and CASTING, run the hint
            // cycle while the skill waits, then start again after the next cast.
            while (true)
            {
                //等待方技状态开始工作
                while (true)
                {
                    // A null skill ends the whole monitor rather than just this wait.
                    if (skill != null)
                    {
                        if (skill.TheDobbleSkill.CurrSkillState == ESkillState.COOLING || skill.TheDobbleSkill.CurrSkillState == ESkillState.CASTING)
                        {
                            yield return null;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        yield break;
                    }
                }

                // Setting lastHideTime one interval in the past lets the hint appear on the first
                // WAITING frame. With duration 3 and interval 2, it shows at t, hides just after
                // t+3, shows again at t+5, and so on.
                float lastShowTime = Time.unscaledTime;
                float lastHideTime = Time.unscaledTime - interval;
                bool isHintShown = false;

                while (true)
                {
                    //检查方技状态
                    if (skill != null && skill.TheDobbleSkill != null && skill.TheDobbleSkill.CurrSkillState == ESkillState.WAITING)
                    {
                        // Each frame in WAITING either shows the hint once the hidden gap has
                        // reached the interval, or hides it once it has been shown longer than
                        // duration.
                        if (!isHintShown)
                        {
                            if (Time.unscaledTime - lastHideTime >= interval)
                            {
                                // Bubble sprite, text key, rects and object paths are fixed here
                                // rather than taken from the arguments.
                                SetForeground(new string[] { "common_dialogue_2", "-40", "-112", "488", "185" });
                                SetContent(new string[] { "LOC_TUTORIAL_LEVEL3_TAPME", "-45", "-108", "415", "151" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/DialogOutline", "true" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowLL", "true" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Next", "false" });
                                SetContentOutline(new string[] { "false" });

                                isHintShown = true;
                                lastShowTime = Time.unscaledTime;
                            }
                        }
                        else
                        {
                            if (Time.unscaledTime - lastShowTime > duration)
                            {
                                // An empty sprite and text with a zero rect clear the bubble.
                                SetForeground(new string[] { "", "0", "0", "0", "0" });
                                SetContent(new string[] { "", "0", "0", "0", "0" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/DialogOutline", "false" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowLL", "false" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false" });
                                SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Next", "false" });

                                isHintShown = false;
                                lastHideTime = Time.unscaledTime;
                            }
                        }
                    }
                    else if (skill.TheDobbleSkill.CurrSkillState == ESkillState.CASTING)
                    {
                        // The cast has started, so the tutorial UI is cleared and the inner loop
                        // exits, returning to the wait for casting and cooldown to finish.
                        HideMask();
                        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/DialogOutline", "false" });
                        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "false" });
                        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false" });
                        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Next", "false" });
                        SetForeground(new string[] { "", "0", "0", "0", "0" });
                        SetContent(new string[] { "", "0", "0", "0", "0" });

                        break;
                    }

                    yield return null;
                }
            }
        }
    }

    //停止方技监听器
    public static void StopDobbleSkillMonitor()
    {
        // Stops the monitor if one is running and always clears the mask, bubble and arrows, so it
        // can also be called when no monitor runs.
        if (dobbleSkillMonitorHandler != null)
        {
            MonoSingleton<TutorialManager>.instance.StopCoroutine(dobbleSkillMonitorHandler);
            dobbleSkillMonitorHandler = null;
        }

        HideMask();
        SetForeground(new string[] { "", "0", "0", "0", "0" });
        SetContent(new string[] { "", "0", "0", "0", "0" });
        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/DialogOutline", "false" });
        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "false" });
        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false" });
        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Next", "false" });
    }

    //玩家符灵技能充满能量
    public static void QuickChargeSkill()
    {
        MonoSingleton<DobbleInBattle>.instance.SetSkillStartWithFullyCharged();
    }

    //启动指定Singgle监听器
    public static void StartSinggleMonitor()
    {
        singgleMonitorHandler = MonoSingleton<TutorialManager>.instance.StartCoroutine(SinggleMonitor());
    }

    private static IEnumerator SinggleMonitor()
    {
        // Runs only for battles with a non-empty trickType. It polls each frame until the trick
        // manager reaches CHARGING, then sets up the pause, mask, arrow and bubble once and ends.
        if (BattleManager.Instance.battleData.trickType != null && BattleManager.Instance.battleData.trickType.Length > 0)
        {
            while (true)
            {
                if (BattleManager.Instance.trickManager.trickState == TrickManager.ETrickSystemState.CHARGING)
                {
                    // A time scale of 0.001 nearly freezes scaled gameplay; RecordStepStartTime
                    // uses unscaled time, so step timing keeps advancing.
                    SetTimeScale(new string[] { "0.001" });
                    // Five zeros give a zero-sized mask at the origin with no delay.
                    SetupMask(new string[] { "0", "0", "0", "0", "0" });
                    ShowArrow(new string[] { "4.0", "1.0", "0.9" });
                    SetForeground(new string[] { "common_dialogue_2", "-100", "260", "600", "180" });
                    SetContent(new string[] { "LOC_TUTORIAL_LEVEL9_SINGGLEREADY", "-60", "260", "500", "200" });
                    RecordStepStartTime();
                    SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "true" });
                    SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false" });
                    SetContentOutline(new string[] { "false" });
                    break;
                }

                yield return null;
            }
        }
    }

    //停止指定Singgle监听器
    public static void StopSinggleMonitor()
    {
        // Stops the watch if it is running and always clears the mask, arrow and bubble.
        if (singgleMonitorHandler != null)
        {
            MonoSingleton<TutorialManager>.instance.StopCoroutine(singgleMonitorHandler);
            singgleMonitorHandler = null;
        }

        HideMask();
        HideArrow();
        SetForeground(new string[] { "", "0", "0", "0", "0" });
        SetContent(new string[] { "", "0", "0", "0", "0" });
        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "false" });
        SetActive(new string[] { "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false" });
    }

    // 進入時間流速
    public static void SetTimeScale(string[] parameters)
    {
        // Sets the global Time.timeScale; nothing here restores it, so a later SetTimeScale with
        // "1" returns normal speed.
        Time.timeScale = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    // 設定自動鎖定目標為指定玩家（教學用）
    public static void SetupBotForDuelTutorial()
    {
        // Besides showing the duel hint, this sets the static isDuelTutorial flag that other code
        // can read.
        isDuelTutorial = true;
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneMainMenu>("UISceneMainMenu").ForceShowDuelHint();
    }
    #endregion

    #region Special Actions
    // 全局協程管理器，及對應方法
    public static void TriggerConditionalTutorials()
    {
        // 防止驟時間大量調用
        if (triggerHandler != null)
        {
            // Cancelling the pending run makes many calls in the same frame collapse into one
            // evaluation, one frame after the last call.
            MonoSingleton<TutorialManager>.instance.StopCoroutine(triggerHandler);
        }

        triggerHandler =
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedTriggerConditionalTutorials());
    }

    private static IEnumerator DelayedTriggerConditionalTutorials()
    {
        // 等待畫面刷完
        yield return null;

        // Triggers are evaluated only while the footer exists. The level-up triggers receive
        // bools; the dobble-count and bonus-equip triggers receive counts, and only while
        // UILayoutPVPMainPage is the top UI.
        if (UIControlFooter.instance != null)
        {
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(DobbleLevelUpTutorialTrigger), UIControlFooter.instance.IsDobbleLevelUPAble());
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PowerLevelUpTutorialTrigger), UIControlFooter.instance.IsPowerLevelUPAble());

            UIBase ui = MonoSingleton<UIManager>.instance.GetTopUI();

            if (ui != null && ui is UILayoutPVPMainPage)
            {
                MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(DobbleCountTutorialTrigger), UserProfile.current.gameInfo.dobbleInfos.Count);
                MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(BonusEquipTrigger), UserProfile.current.gameInfo.bestDuelPoint);
            }
        }

    }

    public static void SetupNotification()
    {
    }

    // 設置暫停按鈕是否顯示
    public static void ShowPauseButton(string[] parameters)
    {
        // Applies the visibility on each of two consecutive frames, so a value set by other code
        // during the first frame is overwritten again on the second.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedShowPauseButton(bool.Parse(parameters[0]), 2));
    }

    private static IEnumerator DelayedShowPauseButton(bool visible, int frames)
    {
        int frame = 0;

        while (frame < frames)
        {
            UIGamePlayControl.Instance.menuButton.gameObject.SetActive(visible);
            yield return null;
            frame += 1;
        }
    }

    /// <summary>
    /// Stays 0 until a gem grant succeeds, then becomes 1; the setter is private and BuyGems is its
    /// only writer, so at most one grant succeeds while the app runs.
    /// </summary>
    public static int isModificationSuccess { get; private set; }
    /// <summary>
    /// 修改裝置解鎖資源-宝石
    /// </summary>
    public static void ModifyGem(string[] parameters)
    {
        // The amount comes from parameters[0] as an integer.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(BuyGems(int.Parse(parameters[0])));
    }

    private static IEnumerator BuyGems(int amount)
    {
        // After a grant has succeeded, later requests exit without any network call; a failed
        // request leaves the flag at 0, so a retry can still send.
        if(isModificationSuccess != 0)
        {
            yield break;
        }

        yield return null;
        AddTutorialGemParameter activityparam = new AddTutorialGemParameter();
        activityparam.gem = amount;

        var gemResult = MonoSingleton<NetworkManager>.instance.SendMessage<IAddTutorialGemAPI, AddTutorialGemParameter, AddTutorialGemResult>(activityparam, null, null);
        // Starting the request as a coroutine and yielding on it waits for the response before
        // hasError is checked.
        yield return MonoSingleton<TutorialManager>.instance.StartCoroutine(gemResult);

        if (gemResult.hasError)
        {
            Debug.Log(string.Format("<color=red>AddTutorialGem failed with error: {0}</color>", gemResult.error.message));
            yield break;
        }

        // The local gem balance is set to the server's returned total, nowCurrentPlayerHC, rather
        // than incremented by amount, and is saved before the flag is set.
        UserProfileManager.instance.UpdateGem(gemResult.result.nowCurrentPlayerHC);
        UserProfileManager.instance.Save();
        isModificationSuccess = 1;

        // The time parts are appended as unpadded numbers, e.g. 9:05:07.042 gives a suffix of
        // "95742".
        string tx_id = "tutorial_add_gem_" + UserProfile.current.account.id + "_" + System.DateTime.Now.Hour
            + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.TUTORIAL_FREE_GEM, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.INVENTORY, null, null,
            ItemTypeUtilty.GetItemUni("HC"), false, ItemTypeUtilty.GetItemUni("HC"), "hardcurrency",
            amount, tx_id);

        Debug.Log(string.Format("<color=green>purchase gem success!</color>"));
    }

    /// <summary>
    /// 恢復關卡消耗的能量值
    /// </summary>
    public static void RestoreEnergyForLevel()
    {
        // The cost is read from GameConfig's EnergyCostPerMatch, and the profile changes only when
        // energy is below it. E.g. energy 2 with cost 5 calls ModifyEnergy(5); energy 5 changes
        // nothing.
        int cost = GameConfig.GetValue<int>("EnergyCostPerMatch");

        if (UserProfile.current.gameInfo.energy < cost)
        {
            UserProfileManager.instance.ModifyEnergy(cost);
        }
    }

    //对参数进行操作
    //scrollrect
    public static void SetupScrollRect(string[] parameters)
    {
        // Needs exactly three arguments: path, horizontal flag and vertical flag; an object
        // without a ScrollRect is skipped.
        if (parameters.Length != 3) return;
        GameObject targetGO = GameObjectFinder.Find(parameters[0], true);
        if (targetGO != null)
        {
            ScrollRect targetScrollRect = targetGO.GetComponent<ScrollRect>();
            if (targetScrollRect != null)
            {
                targetScrollRect.horizontal = bool.Parse(parameters[1]);
                targetScrollRect.vertical = bool.Parse(parameters[2]);
            }
        }
    }

    //固定是否要打完这关
    public static void AllowRetryLevel(string[] parameters)
    {
        if (parameters.Length != 1) return;

        // Static flags on the win dialog that keep their value until another action sets them.
        UIDialogPVEWinNew.canRetryLevel = bool.Parse(parameters[0]);
    }

    public static void AllowGetDoubleReward(string[] parameters)
    {
        if (parameters.Length != 1) return;

        UIDialogPVEWinNew.canGetDoubleReward = bool.Parse(parameters[0]);
    }

    //step的开始时间,有完成条件的step用于记时,限制时间内成功停止ai
    public static float stepStartTime { get; private set; }

    public static void RecordStepStartTime()
    {
        // Unscaled time keeps this clock running while SetTimeScale has slowed the game.
        stepStartTime = Time.unscaledTime;
    }

    // 如果PVE关卡玩完了，就停止教学
    public static void StopTutorialIfPVELevelCompleted(string[] parameters)
    {
        // parameters[0] is the tutorial ID; the remaining arguments are PVE level IDs. A level
        // counts as completed if it has a progress entry with at least one star.
        bool completed = false;
        foreach (string parameter in parameters.Skip(1))
        {
            int level = int.Parse(parameter);

            if (UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(level)
            && UserProfile.current.gameInfo.pveProgressInfos[level].starRecord > 0)
            {
                completed = true;
                break;
            }
        }

        if (completed)
        {
			// Only the first completed level matters. The tutorial is then marked complete and
			// stopped with true, unlike StopTutorial, which passes false.
			MarkAsCompleted(new string[] { parameters[0] });
            MonoSingleton<TutorialManager>.instance.StopTutorial(true);
        }
    }

    //停止AI行动
    public static void PauseAi()
    {
        BattleManager.Instance.aiController.PauseAiController();
    }

    public static void ResumeAi()
    {
        BattleManager.Instance.aiController.ResumeAiController();
    }


    //手动修改玩家的pvp星数
    public static void AddArenaStar(string[] parameters)
    {
        // Star count is parsed as an integer and passed to the tournament controller.
        MonoSingleton<TournamentController>.instance.TutorialAddStar(int.Parse(parameters[0]));
    }

    public static void SetupTrickSymbolAutoHide(bool isAutoHide)
    {
        isTrickSymbolAutoHide = isAutoHide;
    }

    public static void SetIntendToGotoNextStep(string[] parameters)
    {
        MonoSingleton<TutorialManager>.instance.StartCoroutine(CoroutineSetIntendToGotoNextStep(parameters));
    }

    private static IEnumerator CoroutineSetIntendToGotoNextStep(string[] parameters)
    {
        while (true)
        {
            // Waits until more than 0.5 seconds of unscaled time have passed since stepStartTime,
            // then sets the flag once. Each call starts another untracked coroutine.
            float passTime = Time.unscaledTime - stepStartTime;

            if (passTime > 0.5f)
            {
                // bool.Parse is case-insensitive and throws on text other than true or false.
                MonoSingleton<TutorialManager>.instance.intendToGotoNextStep = bool.Parse(parameters[0]);
                break;
            }
            else
            {
                yield return null;
            }
        }
    }

    #endregion

    #region
    /// <summary>
    /// 凍結玩家符靈充能
    /// </summary>
    public static void FreezePlayerDobbleCharger()
    {
        MonoSingleton<DobbleInBattle>.instance.FreezePlayerDobbleCharger();
    }

    /// <summary>
    /// 開啟玩家符靈充能
    /// </summary>
    public static void RecoverPlayerDobbleCharger()
    {
        MonoSingleton<DobbleInBattle>.instance.RecoverPlayerDobbleCharger();
    }

    /// <summary>
    /// 凍結AI符靈充能
    /// </summary>
    public static void FreezeAIDobbleCharger()
    {
        MonoSingleton<DobbleInBattle>.instance.FreezeAIDobbleCharger();
    }

    /// <summary>
    /// 開啟AI符靈充能
    /// </summary>
    public static void RecoverAIDobbleCharger()
    {
        MonoSingleton<DobbleInBattle>.instance.RecoverAIDobbleCharger();
    }

    /// <summary>
    /// 彈出獎勵視窗
    /// </summary>
    /// <param name="parameters"> 如果是true獎勵視窗關閉的時候會重新生成符靈來載入新的符靈立繪 </param>
    public static void ShowPopUpWindow(string[] parameters)
    {
        // The reward dialog becomes the tracked top screen while it is open.
        UIDialogGetReward window = MonoSingleton<UIManager>.instance.Open("UIDialogGetReward") as UIDialogGetReward;
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_GET_REWARD;
        // Handlers are added on each call; OnClickRewardClose sets the tracked top screen back to
        // ARENA when the window closes.
        window.onClickClose += OnClickRewardClose;

        // With "true", closing the window also runs DispalyNewDobble, which rebuilds the battle
        // dobbles and shows any new unlocks.
        bool reload = bool.Parse(parameters[0]);
        if (reload)
            window.onClickClose += DispalyNewDobble;
    }

    private static void OnClickRewardClose()
    {
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;
    }

    private static void DispalyNewDobble()
    {
        // Collection of DobbleUnlocked events stops first, so newDobbles is final before it is
        // read. If any dobble or power is new, the dobbles are rebuilt (init, refresh powers,
        // choose), the tournament scene resumes and the unlock dialog opens.
        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
        if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
        {
            MonoSingleton<DobbleInBattle>.instance.InitDobbleInBattle();
            MonoSingleton<DobbleInBattle>.instance.RefreshDobblePowerList();
            MonoSingleton<DobbleInBattle>.instance.SetDobbleInBattleWithChoice();
            MonoSingleton<TournamentController>.instance.uiSceneTournament.Resume();

            UIDialogNewUnlocked newUnlock = MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked") as UIDialogNewUnlocked;
        }
    }

    /// <summary>
    /// 彈出解鎖視窗
    /// </summary>
    public static void ShowNewUnlock()
    {
        // The dialog opens only when newDobbles or newPowers holds at least one entry.
        if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
        {
            UIDialogNewUnlocked newUnlock = MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked") as UIDialogNewUnlocked;            
        }
    }

    // Refresh the dobble of the player
    public static void ShowPlayerDobble(string[] parameters)
    {
        MonoSingleton<DobbleInBattle>.instance.GenerateBlankDobble(parameters[0]);
    }

    public static void TriggerStartCountdown()
    {
        // Sets a static flag on DobbleGameMode, while ShowStartCountdown makes the current mode
        // show the countdown now.
        DobbleGameMode.isAvailableStartCDInTutorial = true;
    }

    public static void ShowStartCountdown()
    {
        BattleManager.Instance.currentGameModeEntity.ShowStartCountdown();
    }
    #endregion

    #region
    //Setup AI

    /// <summary>
    ///This need to be called after StartMatch, used it to setup the first dobble of ai
    ///if there are more then one dobble this only set up the first one.
    ///here unlike DobbleInBattle the index start from 0,1,2. 
    ///stored id of dobble and power need to match their index 
    /// </summary>
    public static void SetAIDobble(string[] parameters)
    {
        //set the first dobble of ai
        BattleManager.Instance.aiController.SetAIDobble(parameters[0]);

        // A second argument sets the first power; the second power is set only when there are
        // exactly three arguments, so with four or more only the first power is set.
        if (parameters.Length >= 2)
            BattleManager.Instance.aiController.SetAIPower_1(parameters[1]);

        if (parameters.Length == 3)
            BattleManager.Instance.aiController.SetAIPower_2(parameters[2]);
    }

    //改变对战方技速度
    public static void SetSkillSpeed(string[] parameters)
    {
        // One float argument; the multiplier meaning is defined by SetSkillChargeSpeed.
        MonoSingleton<DobbleInBattle>.instance.SetSkillChargeSpeed(float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture));
    }

    //立刻施放方技
    public static void ForceReleaseDobblePower()
    {
        MonoSingleton<DobbleInBattle>.instance.ForceCastDobbleSkill();
    }

    //强制匹配符号
    public static void ForceMatchSymbolWithHint()
    {
        Symbol hintSymbol = GetHintSymbol();
        // Eliminates the same symbol the hint UI points at, chosen by GetHintSymbol.
        BattleManager.Instance.cardController.TryToEliminateSymbol(hintSymbol);
    }

    public static Symbol GetHintSymbol()
    {
        // Starts from the controller's matchIndex. If any matches are found, LEAST takes the first
        // and MOST the last ID of the ascending sorted list, and other hint types keep matchIndex.
        int hintSymbolID = BattleManager.Instance.cardController.matchIndex;

        // Must run before the list is read, because the sorted result is left in
        // SymbolCalculateUtil's static list.
        SymbolCalculateUtil.FindAndSortAllMatchedSymbol(
            BattleManager.Instance.cardController.symbolListA,
            BattleManager.Instance.cardController.symbolListB);

        if (SymbolCalculateUtil.AscSort2MatchedSymbolID.Count > 0)
        {
            switch (BattleManager.Instance.cardController.hintType)
            {
                case HintType.LEAST:
                    hintSymbolID = SymbolCalculateUtil.AscSort2MatchedSymbolID[0];
                    break;
                case HintType.MOST:
                    hintSymbolID = SymbolCalculateUtil.AscSort2MatchedSymbolID[SymbolCalculateUtil.AscSort2MatchedSymbolID.Count - 1];
                    break;
            }
        }

        // Only the second card's symbols are searched; null is returned if no symbol carries the
        // chosen ID.
        foreach (GameObject symbolGO in BattleManager.Instance.cardController.symbolListB)
        {
            Symbol symbol = symbolGO.GetComponent<Symbol>();

            if (symbol.symbolID == hintSymbolID)
            {
                return symbol;
            }
        }

        return null;
    }

    //强制收集Trick符号
    public static void ForceTrickCollect()
    {
        GameObject targetGO = GetTrickGO();

        if (targetGO != null)
        {
            //因为Trick的模型是伪装成Symbol的信息
            Symbol_AiPVP_2 symbol = targetGO.GetComponent<Symbol_AiPVP_2>();
            if (symbol != null)
            {
                // Calls OnPointerDown with null event data, so the collect runs as if the symbol
                // were tapped; that handler must accept a null argument.
                symbol.OnPointerDown(null);
            }
            else
            {
                Debugger.Log("Action :: ForceTrickCollect, symbol == null");
            }
        }
        else
        {
            Debugger.Log("Action :: ForceTrickCollect, targetGO == null");
        }
    }

    //播放符靈特效
    public static void PlayDobbleAnimation(string[] parameters)
    {
        // The animation name is passed on unchanged.
        MonoSingleton<DobbleInBattle>.instance.PlayDobbleAnimation(parameters[0]);
    }

    /// <summary>
    /// 当有阶级差距比较大的新手，那么新手可能会碰上非常厉害的AI，那么AI的操作起来非常快，新手可能会接受不了。
    /// 所以，我们想要稍微降低AI的操作速度，以满足新手玩家的接受速度。
    /// 目前的AI是，每0.5秒，会看对方卡牌是否有牌可以下。
    /// 现在想要将所有，0.5秒-》1秒。
    /// </summary>
    /// <param name="parameters"></param>
    public static void SwitchAiScore(string[] parameters)
    {
        // Exact lowercase comparison: only "true" enables it, and any other text, including
        // "True", disables it without throwing.
        bool isOpenAi = (parameters[0] == "true" ? true : false);

        BattleManager.Instance.aiController.SwitchAiScore(isOpenAi);
    }

    //修改符靈層級
    public static void ChangeDobbleSortingLayer(string[] parameters)
    {
        // The layer argument is passed on as text.
        MonoSingleton<DobbleInBattle>.instance.ChangeDobbleModelSort(parameters[0]);
    }

    // 跳转到主菜单
    public static void ShowMainMenu()
    {
        // The tracked top screen is updated before the main menu opens.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<UIManager>.instance.Open("UISceneMainMenu");
    }

    public static void ChangeOppoCardBgColor(string[] parameters)
    {
        if (UIGamePlayControl.Instance.uiPanelAiPVP.gameObject.activeInHierarchy == true)
        {
            // Arguments are r, g, b, a as 0–255 values, each divided by 255, e.g. 128 becomes
            // about 0.502. The colour is applied only while the AI PVP panel is active in the
            // hierarchy.
            float f255 = 255f;

            float r = System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture) / f255;
            float g = System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture) / f255;
            float b = System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture) / f255;
            float a = System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture) / f255;
            UIGamePlayControl.Instance.uiPanelAiPVP.SetOppoCardBgColor(new Color(r, g, b, a));
        }
    }

    public static void ChangeMyCardBgColor(string[] parameters)
    {
        if (UIGamePlayControl.Instance.uiPanelAiPVP.gameObject.activeInHierarchy == true)
        {
            // Same 0–255 to 0–1 conversion as the opponent card.
            float f255 = 255f;

            float r = System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture) / f255;
            float g = System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture) / f255;
            float b = System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture) / f255;
            float a = System.Convert.ToSingle(parameters[3], System.Globalization.CultureInfo.InvariantCulture) / f255;
            UIGamePlayControl.Instance.uiPanelAiPVP.SetMyCardBgColor(new Color(r, g, b, a));
        }
    }

    public static void ChangeOppoCardBgSize(string[] parameters)
    {
        if (UIGamePlayControl.Instance.uiPanelAiPVP.gameObject.activeInHierarchy == true)
        {
            // Arguments are x and y scale; z stays 1. Applied only while the AI PVP panel is
            // active.
            float x = System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
            float y = System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture);

            UIGamePlayControl.Instance.uiPanelAiPVP.ChangeOppoCardBgSize(new Vector3(x,y,1f));
        }
    }

    public static void ChangeMyCardBgSize(string[] parameters)
    {
        if (UIGamePlayControl.Instance.uiPanelAiPVP.gameObject.activeInHierarchy == true)
        {
            float x = System.Convert.ToSingle(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
            float y = System.Convert.ToSingle(parameters[1], System.Globalization.CultureInfo.InvariantCulture);

            UIGamePlayControl.Instance.uiPanelAiPVP.ChangeMyCardBgSize(new Vector3(x, y, 1f));
        }
    }


    public static void SetTutorialProgress(string[] parameters)
    {
        // Arguments are two integers and a float, in the order InitBar takes them.
        MonoSingleton<TutorialManager>.instance.tutorialProgressBar.InitBar(int.Parse(parameters[0]), int.Parse(parameters[1]), System.Convert.ToSingle(parameters[2], System.Globalization.CultureInfo.InvariantCulture));
    }

    public static void PlayTutorialGo()
    {
        MonoSingleton<TutorialManager>.instance.tutorialGo.Play();
    }

    public static void ShowNameInputWindow(string[] parameters = null)
    {
        // Without arguments the bubble uses the LOC_FRIEND_FIND key; otherwise parameters[0] is
        // the key, and it is localized before display.
        string bubble = "LOC_FRIEND_FIND";

        if (parameters != null)
        {
            bubble = parameters[0];
        }

        UIDialogEditPlayerInfo player = MonoSingleton<UIManager>.instance.Open("UIDialogEditPlayerInfo") as UIDialogEditPlayerInfo;
        player.bubbleText = LocalizationManager.Get(bubble);

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_PROFILE, AnalyticsLogger.EScreenType.DIALOG_EDIT_PLAYER, AnalyticsLogger.ENavActionType.TUTORIAL);
    }

    public static void ShowSkipTutorialButton(string[] parameters)
    {
        // One bool argument toggles the skip button's GameObject.
        MonoSingleton<TutorialManager>.instance.SkipTutorialLinkButton.SetActive(bool.Parse(parameters[0]));
    }

    public static void SkipTutorial()
    {
        MonoSingleton<TutorialManager>.instance.StartCoroutine(SkipTutorialAction());

    }

    private static IEnumerator SkipTutorialAction()
    {
        Debugger.Log("===========Start Skip Tutorial Action");
        // Marks tutorial 1 complete and clears the in-progress IDs to -1 before resetting the
        // manager, so no step resumes after the skip.
        string[] para0 = { "1" };
        MarkAsCompleted(para0);
        TutorialProgressRecorder.inProgressTutorialId = -1;
        TutorialProgressRecorder.inProgressStepId = -1;
        MonoSingleton<TutorialManager>.instance.ReSetTutorialState();

        TutorialProgressRecorder.SkipAllTutorial();

        // Ends any running battle, hides the battle session, opens the main menu and blocks input
        // until the bundles are ready.
        BattleManager.Instance.ForceQuitGame(true);
        MonoSingleton<GameManager>.instance.battleSession.SetActive(false);
        MonoSingleton<UIManager>.instance.Open("UISceneMainMenu");
        MonoSingleton<LoadingManager>.instance.ShowBlock();

        UIDialogDownloadProgress loading = null;

        // The download dialog appears only when bundles are still missing, and its OK button stays
        // hidden so it cannot be dismissed.
        if (!TutorialConditions.AssetsBundleDownloaded())
        {
            loading = MonoSingleton<TutorialManager>.instance.ShowAssetsBundleLoading();
            loading.HideOKButton();
        }

        // The preference is 0 while waiting; GetSkipReward writes 1 once the skip request is sent.
        isRewardBack = false;
        PlayerPrefs.SetInt("isSkipRewardBack", 0);

        // Polls every frame until the bundles are downloaded.
        while (!TutorialConditions.AssetsBundleDownloaded())
        {

            yield return null;
        }

        if (loading != null)
        {
            loading.OnClickButtonOK();
        }
        MonoSingleton<LoadingManager>.instance.HideBlock();
        Debugger.Log("===========AssetsBundleDownloaded");
        string[] para = { "ARENA" };
        // Navigates to the arena through the main menu's OnClickDuel handler.
        GotoScreen(para);


        // Collects dobble IDs unlocked while the reward is applied; DispalyNewDobble removes this
        // listener once the reward window closes.
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);


        // Waits for the skip request and the mail claim; the result is then read from
        // skipTutorialResult.
        yield return MonoSingleton<TutorialManager>.instance.StartCoroutine(GetSkipReward());

        isRewardBack = true;

        // The block and loading are hidden here only if both tournament data requests have already
        // finished.
        if (TournamentController.isFinishGetPVPBattleResult && TournamentController.isFinishGetAIInfo)
        {
            MonoSingleton<LoadingManager>.instance.HideBlock();
            MonoSingleton<LoadingManager>.instance.HideLoading();
        }

        // On a failed skip request no star, experience or popup is applied.
        if (skipTutorialResult.hasError)
        {
            yield break;
        }

        // Stars and experience come from the server's result; the popup then opens with reload
        // enabled, so closing it shows any dobbles collected above.
        MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPMainPage.RefreshBoxProcess(skipTutorialResult.result.nowCurrentPlayerStar);

        UserProfile.current.gameInfo.pvpStar = skipTutorialResult.result.nowCurrentPlayerStar;
        UserProfileManager.instance.UpdateExperience(skipTutorialResult.result.nowCurrentPlayerExp);

        string[] parameters = { "true" };
        ShowPopUpWindow(parameters);

        Debug.Log(string.Format("<color=green>purchase gem success!</color>"));
    }

    public static IEnumerator GetSkipReward()
    {
        SkipTutorialParameter skipTParameter = new SkipTutorialParameter();
        skipTutorialResult = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.ISkipTutorialAPI, Dobble.Net.SkipTutorialParameter,
                                                                                               Dobble.Net.SkipTutorialResult>(skipTParameter, null, null);
        // The preference is written as 1 before the request completes, whatever its outcome.
        PlayerPrefs.SetInt("isSkipRewardBack", 1);
        yield return MonoSingleton<TutorialManager>.instance.StartCoroutine(skipTutorialResult);

        // On error only the loading is hidden, and the mail is not claimed.
        if (skipTutorialResult.hasError)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            Debug.Log(string.Format("<color=red>SkipTutorialAction failed with error: {0}</color>", skipTutorialResult.error.message));
            yield break;
        }

        // The reward arrives as a mail: its unique key from the skip result is claimed in a second
        // request.
        GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
        gmaParam.mailIds.Add(skipTutorialResult.result.mailUniqueKey);
        var gmaResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam, null, null);
        yield return MonoSingleton<TutorialManager>.instance.StartCoroutine(gmaResult);

        if (gmaResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get mail attachments failed!</color>"));
            yield break;
        }

        // Items and inventory from the mail are applied and saved before the nickname and gem
        // balance from the skip result, which get a second save.
        UserProfileManager.instance.UpdateItems(gmaResult.result.items);
        UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
        UserProfileManager.instance.Save();

        UserProfileManager.instance.profile.userInfo.nickname = skipTutorialResult.result.nickName;
        UserProfileManager.instance.UpdateGem(skipTutorialResult.result.nowCurrentPlayerHC);
        UserProfileManager.instance.Save();

        yield return null;
    }

    private static void OnDobbleUnlocked(EventBase eb)
    {
        // Adds each unlocked dobble ID only once, keeping newDobbles free of duplicates.
        if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
    }

    public static void SetPVPLoading(string[] parameters)
    {

        // Four arguments are passed on unchanged.
        MonoSingleton<TutorialManager>.instance.ShowPVPLoading(parameters[0], parameters[1], parameters[2], parameters[3]);
    }

    public static void RewardNordadexDobble()
    {
        Debug.Log("RewardNordadexDobble");

        // The reward is requested only for a linked ID that is not yet unlocked; otherwise the
        // finished flag is set at once.
        if (NordadexAccountDobbleUtility.HasLinkedNordadexId() && !NordadexAccountDobbleUtility.IsUnlocked())
        {
            MonoSingleton<TutorialManager>.instance.StartCoroutine(RewardNordadexDobbleProcess());
        }
        else
        {
            givingNordadexDobbleFinished = true;
        }
    }

    private static IEnumerator RewardNordadexDobbleProcess()
    {
        // The mask stays up while the request runs and is hidden on both the error and success
        // paths.
        ShowMask();
        Debug.Log("RewardNordadexDobble");
        GetNordadexRewardParameter param = new GetNordadexRewardParameter();
        var async = MonoSingleton<NetworkManager>.instance.SendMessage<IGetNordadexRewardAPI, GetNordadexRewardParameter, GetNordadexRewardResult>(param, null, null);
        yield return MonoSingleton<TutorialManager>.instance.StartCoroutine(async);

        if (async.hasError)
        {
            Debugger.Log(string.Format("<color=red>GetNordadexReward failed with error {0}</color>", async.error.message));
            HideMask();
            givingNordadexDobbleFinished = true;
            yield break;
        }

        Debugger.Log(string.Format("<color=red>GetNordadexReward success</color>"));
        // The listener is registered before the items update and kept for two frames, so unlock
        // events raised by UpdateItems or just after are collected.
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
        UserProfileManager.instance.UpdateItems(async.result.items);
        UserProfileManager.instance.UpdateInventory(async.result.inventoryItems);
        UserProfileManager.instance.Save();

        yield return null;
        yield return null;
        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);

        HideMask();
        bool allDobbleShown = true;
        // If anything was collected, the unlock dialog opens and the coroutine waits for its
        // onAllUnlockedShown callback before setting the finished flag.
        if (UIDialogNewUnlocked.newDobbles.Count > 0)
        {
            allDobbleShown = false;
            UIDialogNewUnlocked dialog = MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked") as UIDialogNewUnlocked;
            dialog.onAllUnlockedShown = () =>
            {
                allDobbleShown = true;
            };
        }

        // Waits one frame at a time until the dialog reports that every unlock has been shown.
        while (!allDobbleShown)
        {
            yield return null;
        }

        givingNordadexDobbleFinished = true;
    }

    public static void SetMaskToSecondDobble()
    {
        // Nothing happens if the collection panel is null or FindSecondDobbleIndex reports no
        // second dobble.
        UIPanelDobbleCollection currentDobblePanel = MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble;
        if (currentDobblePanel == null)
        {
            return;
        }

        int dobbleIndex = -1;
        int lineIndex = -1;
        if (currentDobblePanel.FindSecondDobbleIndex(out dobbleIndex, out lineIndex))
        {
            // Scrolls to the card's line first, so the card rect read next matches its new
            // position.
            currentDobblePanel.SetContentLine(lineIndex);

            Rect currPosition;
            Vector3 handPosition;
            currentDobblePanel.GetCardPos(dobbleIndex, out currPosition, out handPosition);
            MonoSingleton<TutorialManager>.instance.SetupMask(currPosition.x, currPosition.y, currPosition.width, currPosition.height, 1f, "true");
            // The arrow keeps the card's x but always sits at y 5.05.
            handPosition.y = 5.05f;
            MonoSingleton<TutorialManager>.instance.ShowArrow(handPosition, 0);
        }
    }

    public static void RefreshPlayerName()
    {
        // Dispatches PlayerFinishTutorialNameChange with 0 as its value.
        EventDispatcher.Instance.DispatchEvent("PlayerFinishTutorialNameChange",0);
    }

    public static void TriggerChangeName()
    {
        // Fires only when the account has no user name and duelpoint is above 100, e.g. 100 does
        // not trigger but 101 does.
        if (string.IsNullOrEmpty(MonoSingleton<LoginManager>.instance.accountInfo.userName) && UserProfile.current.gameInfo.duelpoint > 100)
        {
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PlayerNeedToChangeUserName),null);
        }
    }

    public static void SetKeys(string[] parameters)
    {
        // One integer argument for the key count.
        MonoSingleton<RewardSystemController>.instance.SetKeys(int.Parse(parameters[0]));
    }

    public static void SetReward(string[] parameters)
    {
        // Arguments are an integer, a string and an integer, in the order SetCurBoxOpenedReward
        // takes them.
        MonoSingleton<RewardSystemController>.instance.SetCurBoxOpenedReward(int.Parse(parameters[0]), parameters[1], int.Parse(parameters[2]));
    }

    public static void SyncUserProfile()
    {
        MonoSingleton<PVPProxyManager>.instance.SyncUserProfile();
    }

    public static void RefreshOffer()
    {
        MonoSingleton<ShopDataManager>.instance.RefreshOffer();
    }

    #endregion
}
