// The host's input, shared with the tests. A line is one of:
//   Type.Member [args]  on the active component of that type: a handler method is called with the args, as a button's
//                       wiring would call it; a Button (or Toggle) field is clicked so its listeners run. The tap waits
//                       (running frames, up to 30 game seconds) for the component and button to be there and clickable,
//                       and fails under an open dialog (see Cover).
//                       Type@Name.Member picks the component on the object of that name (Symbol@Symbol12.OnPointerDown)
//                       or showing that text in a Text field (UIControlCardForCollection@LOC_DOBBLE_2.OnPointerClick);
//                       a pointer handler gets the event data the event system would pass.
//   wait N              runs N seconds of frames
//   show Type[@Name]    prints the texts of the active component's Text fields (a Text, its own); show cards, the battle's two cards
//   Type.Dropdown N     picks the dropdown's option N
//   gui Text            clicks the OnGUI button or toggle showing that text (the debug panels: gui Cheat for QA)
//   type Type.Field text  types the text into the active component's InputField and ends the editing, as the keyboard's Done
//   welvinor NAME [FRIEND..]  signs that user in on the WelviNor stand-in (made the first time), friends there with the
//                       users named
// Blank lines and lines starting with # are skipped.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Taps
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static float maxWait = 30f;

    public static void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        Console.WriteLine("> " + line);
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words[0] == "wait")
        {
            Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
            return;
        }
        if (words[0] == "gui")
        {
            Engine.ClickGUI(line.Substring(3).Trim());
            Engine.Frame();
            return;
        }
        if (words[0] == "show" && words[1] == "cards")
        {
            // the battle's two cards as the game prints them: their symbol ids (a symbol on both is the match)
            // (a classic battle's, when it plays one)
            System.Collections.Generic.List<GameObject> cards = BattleManager.Instance.cardController != null ? BattleManager.Instance.cardController.cardList : BattleManager.Instance.cardControllerClassic.cardList;
            foreach (GameObject card in cards.Take(2))
            {
                Console.WriteLine(card.GetComponent<Card>().ToString());
            }
            return;
        }
        if (words[0] == "welvinor")
        {
            WelviNor.Service.WelviNorService.SignIn(words[1]);
            foreach (string friend in words.Skip(2))
            {
                WelviNor.Service.WelviNorService.Befriend(words[1], friend);
            }
            return;
        }
        if (words[0] == "type")
        {
            string[] typed = words[1].Split('.');
            Component owner = null;
            if (!Engine.RunUntil(() => (owner = Find(FindType(typed[0]))) != null, maxWait))
            {
                throw new InvalidOperationException("no active " + typed[0]);
            }
            InputField input = (InputField)owner.GetType().GetField(typed[1], Members).GetValue(owner);
            input.text = string.Join(" ", words.Skip(2));
            input.onEndEdit.Invoke(input.text);
            Engine.Frame();
            return;
        }
        if (words[0] == "show")
        {
            string[] pick = words[1].Split('@');
            Console.WriteLine(Show(Find(FindType(pick[0]), pick.Length > 1 ? pick[1] : null)));
            return;
        }
        int dot = words[0].LastIndexOf('.');
        if (dot <= 0)
        {
            throw new InvalidOperationException("a tap is Type.Member [args]: " + line);
        }
        string typeName = words[0].Substring(0, dot);
        string objectName = null;
        int at = typeName.IndexOf('@');
        if (at > 0)
        {
            objectName = typeName.Substring(at + 1);
            typeName = typeName.Substring(0, at);
        }
        Type type = FindType(typeName);
        string member = words[0].Substring(dot + 1);
        string[] args = words.Skip(1).ToArray();

        Component target = null;
        Selectable button = null;
        UIBase cover = null;
        FieldInfo field = FindField(type, member);
        // as a player's tap: once the target has started, the button is shown, clickable and wired, and no dialog covers it
        Engine.RunUntil(() =>
        {
            target = Find(type, objectName);
            button = target != null && field != null ? field.GetValue(target) as Selectable : null;
            cover = target != null ? Cover(target) : null;
            return target != null && Started(target) && (field == null || Clickable(button)) && cover == null;
        }, maxWait);
        if (target == null)
        {
            throw new InvalidOperationException("no active " + type.Name);
        }
        if (cover != null)
        {
            throw new InvalidOperationException(type.Name + "." + member + " is under the open dialog " + cover.GetType().Name);
        }
        if (field != null)
        {
            if (!Clickable(button))
            {
                throw new InvalidOperationException(type.Name + "." + member + " is not shown, not clickable or not wired");
            }
            Click(button, args);
        }
        else
        {
            Call(target, member, args);
        }
        Engine.Frame();
    }

    static readonly FieldInfo s_started = typeof(Behaviour).GetField("m_started", Members);

    static bool Started(Component c)
    {
        return !(c is MonoBehaviour) || (bool)s_started.GetValue(c);
    }

    static bool Clickable(Selectable button)
    {
        return button != null && button.isActiveAndEnabled && button.IsInteractable() && (!(button is Button) || ((Button)button).onClick.listenerCount > 0);
    }

    // The open dialog drawn over the target, which a finger can't reach through (null: none). Only the UIManager's screens
    // take part: a target on one of them is covered by its dialogs (the pause forms that are no scene) and the dialogs its
    // screens hold (the arena's level-up); its scenes, the pages they hold and its fixed forms (the player bar, the task
    // message) cover nothing. A screen is drawn over another by its canvas's order, then its place in the hierarchy.
    static UIBase Cover(Component target)
    {
        GameObject root = UIManager.HasCreatedInstance ? UIManager.instance.uiManagerRoot : null;
        if (root == null || !target.transform.IsChildOf(root.transform) || target.GetComponentInParent<UIBase>() == null)
        {
            return null;
        }
        return UnityEngine.Object.FindObjectsOfType<UIBase>().LastOrDefault(ui => ui.isActiveAndEnabled
            && (ui.FormID != null ? ui.isPauseForm && !ui.isScene : ui.GetType().Name.Contains("Dialog"))
            && ui.transform.IsChildOf(root.transform) && !target.transform.IsChildOf(ui.transform) && !ui.transform.IsChildOf(target.transform)
            && Depth(ui.transform).Zip(Depth(target.transform), (a, b) => a.CompareTo(b)).FirstOrDefault(c => c != 0) > 0);
    }

    // Where a component is drawn: its canvas's sorting order, then the sibling indices from the root down.
    static System.Collections.Generic.List<int> Depth(Transform t)
    {
        Canvas canvas = t.GetComponentInParent<Canvas>();
        System.Collections.Generic.List<int> depth = new System.Collections.Generic.List<int>();
        for (; t != null; t = t.parent)
        {
            depth.Insert(0, t.GetSiblingIndex());
        }
        depth.Insert(0, canvas != null ? canvas.sortingOrder : 0);
        return depth;
    }

    // The active component of a type, the newest when there are several.
    public static Component Find(Type type, string objectName = null)
    {
        return UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().LastOrDefault(c => (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)
            && (objectName == null || c.gameObject.name == objectName || Texts(c).Any(t => t.Value == objectName)));
    }

    public static string Where()
    {
        string form = UIManager.HasCreatedInstance ? UIManager.instance.TopFormID : string.Empty;
        return "scene " + Engine.activeScene + (string.IsNullOrEmpty(form) ? string.Empty : ", top form " + form);
    }

    public static Type FindType(string name)
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (Type t in assembly.GetTypes())
            {
                if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                {
                    return t;
                }
            }
        }
        throw new InvalidOperationException("no component type " + name);
    }

    static FieldInfo FindField(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            if (f != null && typeof(Selectable).IsAssignableFrom(f.FieldType))
            {
                return f;
            }
        }
        return null;
    }

    static void Click(Selectable button, string[] args)
    {
        Toggle toggle = button as Toggle;
        Dropdown dropdown = button as Dropdown;
        if (toggle != null)
        {
            toggle.isOn = !toggle.isOn;
        }
        else if (dropdown != null)
        {
            dropdown.value = int.Parse(args[0]);
        }
        else
        {
            ((Button)button).onClick.Invoke();
        }
    }

    static void Call(Component target, string name, string[] args)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Members | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != name && !m.Name.EndsWith("." + name) || args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.IsOptional && !IsEventData(p.ParameterType)))
                {
                    continue;
                }
                object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
                    : IsEventData(p.ParameterType) ? Activator.CreateInstance(p.ParameterType, new object[] { null }) : p.DefaultValue).ToArray();
                m.Invoke(target, values);
                return;
            }
        }
        throw new InvalidOperationException(target.GetType().Name + " has no handler " + name + " taking " + args.Length + " args");
    }

    static bool IsEventData(Type type)
    {
        return typeof(UnityEngine.EventSystems.BaseEventData).IsAssignableFrom(type);
    }

    static object Convert(string value, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, value);
        }
        return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    static string Show(Component target)
    {
        if (target == null)
        {
            return "nothing active";
        }
        StringBuilder sb = new StringBuilder(target.GetType().Name);
        if (target is Text)
        {
            sb.Append(": ").Append(((Text)target).text);
        }
        foreach (var text in Texts(target))
        {
            sb.Append("\n  ").Append(text.Key).Append(": ").Append(text.Value);
        }
        return sb.ToString();
    }

    // The component's Text fields by name, with what they show.
    static System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> Texts(Component target)
    {
        for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
            {
                Text text = f.GetValue(target) as Text;
                if (text != null)
                {
                    yield return new System.Collections.Generic.KeyValuePair<string, string>(f.Name, text.text);
                }
            }
        }
    }
}
