// Stand-in for Unity's engine: the object registry and lifecycle (AddComponent, activation, messages, destroy, Instantiate, placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal const int PlaceholderDepth = 8;
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static GameObject[] SceneObjects() { return s_objects.Where(g => !g.m_destroyed && !g.isAsset).ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject g in SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.m_components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
            }
        }

        // ---- components and activation ----
        static Component CreateRaw(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) s_behaviours.Add(mb);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.FullName);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            Component c;
            try { c = CreateRaw(go, type); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            FillPlaceholders(c);
            if (go.activeInHierarchy) Awaken(c);
            return c;
        }

        internal static bool IsMonoSingleton(Type t)
        {
            for (Type b = t; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition().Name == "MonoSingleton`1") return true;
            return false;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        // Unset serialized GameObject/Component fields get a child object named after the field, as a prefab's blank art would
        // (not of a game type that the object or its parents already carry, which would repeat without end);
        // unset serialized lists and arrays are empty, as Unity deserializes them.
        static void FillPlaceholders(Component c)
        {
            GameObject go = c.m_gameObject;
            int depth = go.m_placeholderDepth;
            for (Type t = c.GetType(); !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || NotSerialized(f)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (f.IsDefined(typeof(HideInInspector), true)) continue;
                    Type ft = f.FieldType;
                    if (ft.IsAbstract || ft.ContainsGenericParameters || !ReferenceEquals(f.GetValue(c), null)) continue;
                    if ((ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) && IsSerialized(f))
                    {
                        f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                        continue;
                    }
                    if (IsBlankArt(ft, t))
                    {
                        Object blank = (Object)Activator.CreateInstance(ft, true);
                        blank.name = f.Name;
                        f.SetValue(c, blank);
                        continue;
                    }
                    if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                    if (depth >= PlaceholderDepth || IsMonoSingleton(ft) || OnChain(go, ft)) continue;
                    GameObject child = new GameObject(f.Name);
                    child.m_placeholderDepth = depth + 1;
                    child.m_transform.SetParent(go.m_transform, false);
                    f.SetValue(c, ft == typeof(GameObject) ? (object)child : AddComponent(child, ft));
                }
            }
        }

        static bool OnChain(GameObject go, Type ft)
        {
            if (ft.Assembly == typeof(Object).Assembly) return false;
            for (Transform t = go.m_transform; t != null; t = t.m_parent)
                foreach (Component c in t.m_gameObject.m_components) if (ft.IsInstanceOfType(c)) return true;
            return false;
        }

        // A game field of an engine art/sound asset type (sprite, material, mixer...) gets a blank asset, as the prefab's art would.
        static bool IsBlankArt(Type ft, Type declaring)
        {
            return declaring.Assembly != typeof(Object).Assembly && ft.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(ft)
                && ft != typeof(GameObject) && ft != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(ft);
        }

        static void Awaken(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.m_awoken || b.m_destroyed) return;
            b.m_awoken = true;
            Call(b, "Awake");
            if (b.m_enabled && !b.m_destroyed && b.m_gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static List<GameObject> ActiveSubtree(GameObject root)
        {
            return root.SelfAndDescendants().Where(g => g.activeInHierarchy).ToList();
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in root.SelfAndDescendants().ToList())
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    if (!g.activeInHierarchy) break;
                    Behaviour b = c as Behaviour;
                    if (b == null || b.m_destroyed) continue;
                    if (!b.m_awoken) Awaken(b);
                    else if (b.m_enabled) Call(b, "OnEnable");
                }
            }
        }

        internal static void Disable(List<GameObject> wereActive)
        {
            foreach (GameObject g in wereActive)
            {
                if (g.activeInHierarchy || g.m_destroyed) continue;
                foreach (Component c in g.m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || !b.m_awoken || b.m_destroyed) continue;
                    if (b.m_enabled) Call(b, "OnDisable");
                    if (b is MonoBehaviour) Scheduler.StopAll((MonoBehaviour)b);
                }
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Fields))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            s_methods[key] = found;
            return found;
        }

        static MethodInfo FindMessage(Type type, string name, bool hasArg)
        {
            return hasArg ? (FindMethod(type, name, 1) ?? FindMethod(type, name, 0)) : (FindMethod(type, name, 0) ?? FindMethod(type, name, 1));
        }

        internal static object Call(Component c, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = FindMessage(c.GetType(), name, hasArg);
            return m == null ? null : Invoke(c, m, arg);
        }

        static object Invoke(Component c, MethodInfo m, object arg)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
        {
            IEnumerable<Component> targets = broadcast ? go.ComponentsInChildren(typeof(MonoBehaviour), false) : go.m_components.ToArray();
            bool found = false;
            foreach (Component c in targets)
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo m = FindMessage(c.GetType(), name, value != null);
                if (m == null) continue;
                found = true;
                Invoke(c, m, value);
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Broadcast(string name, object value)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_awoken && b.isActiveAndEnabled && !b.m_gameObject.isAsset) Call(b, name, value, true);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) s_timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!s_pendingDestroy.Exists(o => ReferenceEquals(o, obj))) s_pendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            for (int i = s_timedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_timedDestroy[i].Value > Time.time) continue;
                QueueDestroy(s_timedDestroy[i].Key, 0f);
                s_timedDestroy.RemoveAt(i);
            }
            for (int round = 0; round < 8 && s_pendingDestroy.Count > 0; round++)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> all = go.SelfAndDescendants().ToList();
                var active = new HashSet<GameObject>(all.Where(g => g.activeInHierarchy), ReferenceEqualityComparer.Instance);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.m_awoken && b.m_enabled && active.Contains(g) && !b.m_destroyed) Call(b, "OnDisable");
                    }
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.m_awoken && !b.m_destroyed) Call(b, "OnDestroy");
                    }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_components) Forget(c);
                    g.m_destroyed = true;
                }
                var gone = new HashSet<GameObject>(all, ReferenceEqualityComparer.Instance);
                s_objects.RemoveAll(gone.Contains);
                go.m_transform.DetachFromParent();
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of " + comp.name); return; }
                Behaviour b = comp as Behaviour;
                if (b != null && b.m_awoken && b.m_enabled && b.m_gameObject.activeInHierarchy) Call(b, "OnDisable");
                if (b != null && b.m_awoken) Call(b, "OnDestroy");
                Forget(comp);
                comp.m_gameObject.m_components.RemoveAll(o => ReferenceEquals(o, comp));
            }
            else obj.m_destroyed = true;
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            s_behaviours.RemoveAll(o => ReferenceEquals(o, mb));
            Scheduler.StopAll(mb);
            Scheduler.CancelInvoke(mb, null);
        }

        // Destroys everything; objects that OnDestroy code creates meanwhile are destroyed too.
        internal static void Clear()
        {
            for (int round = 0; round < 4; round++)
            {
                GameObject[] roots = s_objects.Where(g => !g.m_destroyed && g.m_transform.m_parent == null).ToArray();
                if (roots.Length == 0) break;
                foreach (GameObject g in roots) DestroyNow(g);
            }
            foreach (GameObject g in s_objects)
            {
                g.m_destroyed = true;
                foreach (Component c in g.m_components) c.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            s_timedDestroy.Clear();
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Placement placement)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).m_gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, map, pairs);
            root.name = src.name + "(Clone)";
            root.m_isAsset = true;
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            if (placement != null) { root.m_transform.position = placement.position; root.m_transform.rotation = placement.rotation; }
            if (parent != null) root.m_transform.SetParent(parent, worldStays);
            bool wasHeld = !root.activeInHierarchy;
            root.m_isAsset = false;
            if (wasHeld && root.activeInHierarchy) Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_placeholderDepth = src.m_placeholderDepth;
            go.m_transform.CopyFrom(src.m_transform);
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Behaviour cb = c as Behaviour;
                Component copy = CreateRaw(go, c.GetType());
                if (cb != null) ((Behaviour)copy).m_enabled = cb.m_enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform ch in src.m_transform.m_children)
            {
                if (ch.m_destroyed) continue;
                GameObject cg = CloneTree(ch.m_gameObject, map, pairs);
                cg.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cg.m_transform);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (NotSerialized(f)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }
        static bool Serializable(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType)
                return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsValueType && t.Assembly == typeof(Object).Assembly || Serializable(t);
        }

        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null) { Object r; return map.TryGetValue(o, out r) ? r : o; }
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
            if (v is UnityEventBase) return Activator.CreateInstance(t);
            if (depth > 8) return v;
            Array a = v as Array;
            if (a != null)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList && t.IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) l.Add(CloneValue(x, map, depth + 1));
                return l;
            }
            if (v is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = e.Value;
                return d;
            }
            if (!Serializable(t)) return v;
            object c = s_memberwiseClone.Invoke(v, null);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Fields))
                    if (!f.IsInitOnly && !NotSerialized(f) && !f.FieldType.IsValueType) f.SetValue(c, CloneValue(f.GetValue(v), map, depth + 1));
            return c;
        }
    }
}
