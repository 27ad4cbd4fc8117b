// Engine stand-in (Unity): the player loop that the host drives. Engine.Step plays one frame;
// Refresh sends Awake, OnEnable and OnDisable as objects and components change state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static event Action Updated;
        static readonly List<(Action action, int frame)> later = new List<(Action, int)>();
        static bool quitRequested;

        /// <summary>True once Application.Quit has disabled the scene and written PlayerPrefs.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Plays one frame of dt seconds of game time.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (var c in Live().Where(c => c.enableSent && !c.started).ToList())
                if (c.enableSent) { c.started = true; Send(c, "Start"); }
            // No `FixedUpdate` message is ever sent, unlike Unity, which calls `FixedUpdate` on
            // its fixed timestep. Only coroutines waiting on `WaitForFixedUpdate` get this slot,
            // once a frame.
            RunCoroutines(false, true);
            foreach (var c in Live().Where(c => c.started).ToList())
                if (c.enableSent) Send(c, "Update");
            try { Updated?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var l in later.Where(l => l.frame < Time.frameCount).ToList())
            {
                later.Remove(l);
                try { l.action(); } catch (Exception e) { Debug.LogException(e); }
            }
            RunCoroutines(false, false);
            foreach (var c in Live().Where(c => c.started).ToList())
                if (c.enableSent) Send(c, "LateUpdate");
            RunCoroutines(true, false);
            foreach (var d in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            Input.EndFrame();
            if (quitRequested) Quit();
        }

        /// <summary>Application.Quit: OnApplicationQuit, the scene disabled, PlayerPrefs written.</summary>
        public static void Quit()
        {
            quitRequested = false;
            foreach (var c in Live().Where(c => c.enableSent).ToList()) Send(c, "OnApplicationQuit");
            // Quitting only deactivates the roots, so components get `OnDisable` but no
            // `OnDestroy`. Unity destroys the scene's objects on quit and sends `OnDestroy` to
            // them.
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) go.SetActive(false);
            PlayerPrefs.Save();
            HasQuit = true;
        }
        internal static void RequestQuit() => quitRequested = true;
        /// <summary>Runs action in the next frame, after Update.</summary>
        internal static void NextFrame(Action action) => later.Add((action, Time.frameCount));

        /// <summary>Destroys every object at once and starts game time again from zero, for a new run.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            later.Clear();
            quitRequested = HasQuit = false;
            Time.Advance(-1);
            PlayerPrefs.Reload();
        }

        /// <summary>The active objects, parents before children, in sibling order.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            IEnumerable<GameObject> Walk(GameObject go) =>
                go.activeInHierarchy ? new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Walk(c.gameObject))) : Enumerable.Empty<GameObject>();
            return objects.Where(o => o.transform.parent == null).ToList().SelectMany(Walk);
        }

        /// <summary>The scene as text: each drawn active object indented by depth, with its screen
        /// position and its Text's text.</summary>
        public static string Render()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var go in ActiveObjects())
            {
                // As in Unity, nothing under a CanvasGroup with alpha 0 is drawn.
                if (CanvasGroup.Above(go.transform, g => g.alpha <= 0)) continue;
                int depth = 0;
                for (var t = go.transform.parent; t != null; t = t.parent) depth++;
                var p = Camera.main ? Camera.main.WorldToScreenPoint(go.transform.position) : go.transform.position;
                sb.Append(new string(' ', depth * 2)).Append(go.name).Append($" ({p.x:0}, {p.y:0})");
                var text = go.GetComponent<UI.Text>()?.text;
                if (!string.IsNullOrEmpty(text))
                {
                    text = text.Trim().Replace("\n", " / ");
                    sb.Append(" \"").Append(text.Length > 80 ? text.Substring(0, 80) + "..." : text).Append('"');
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        static IEnumerable<Component> Live() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.ToList());

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        static void Send(Component c, string message)
        {
            var m = Message(c.GetType(), message);
            if (m == null || c.isDestroyed) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to the components of go and its children
        /// (or to one component) whose state no longer matches their object's.</summary>
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (go.isDestroyed) return;
            foreach (var c in only != null ? new List<Component> { only } : go.components.ToList())
            {
                if (!go.activeInHierarchy && !c.enableSent) continue;
                if (go.activeInHierarchy && !c.awoken) { c.awoken = true; Send(c, "Awake"); }
                bool want = go.activeInHierarchy && !c.isDestroyed && (!(c is Behaviour b) || b.enabled);
                if (want != c.enableSent)
                {
                    c.enableSent = want;
                    Send(c, want ? "OnEnable" : "OnDisable");
                }
            }
            if (only == null)
                foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        internal static void ScheduleDestroy(Object target, float delay) => destroys.Add((target, Time.time + delay));

        static void DestroyNow(Object target)
        {
            if (!target) return;
            if (target is GameObject go)
            {
                go.selfActive = false;
                Refresh(go);
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                objects.Remove(go);
                go.isDestroyed = true;
            }
            else if (target is Component c && !(c is Transform))
            {
                if (c.enableSent) { c.enableSent = false; Send(c, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.isDestroyed = true;
                c.gameObject.components.Remove(c);
            }
            else target.isDestroyed = true;
        }

        internal static T[] FindAll<T>(bool includeInactive) where T : Object =>
            objects.Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components.OfType<T>().Concat(new[] { o }.OfType<T>())).ToArray();

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void RunCoroutines(bool endOfFrame, bool fixedUpdate)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if (co.endOfFrame != endOfFrame || co.frame > Time.frameCount || co.until > Time.time) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (fixedUpdate != (co.routine.Current is WaitForFixedUpdate)) continue;
                Resume(co);
            }
        }

        static void Resume(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.done = true; coroutines.Remove(co); return; }
            var current = co.routine.Current;
            co.frame = Time.frameCount + 1;
            co.until = current is WaitForSeconds w ? Time.time + w.seconds : 0;
            co.endOfFrame = current is WaitForEndOfFrame;
            if (co.endOfFrame) co.frame = Time.frameCount;
            co.waitFor = current as Coroutine ?? (current is IEnumerator inner ? StartCoroutine(co.owner, inner) : null);
        }
        #endregion

        #region Instantiate
        /// <summary>Copies an object and its children as Unity's serialization would: public and
        /// [SerializeField] fields copied, [Serializable] classes and lists copied deeply, and
        /// references into the copied hierarchy pointed at their copies.</summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            var copyGo = CloneTree(sourceGo, map);
            copyGo.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copyGo.transform.parentTransform = parent;
            parent?.children.Add(copyGo.transform);
            Refresh(copyGo);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { selfActive = source.selfActive };
            map[source] = copy;
            foreach (var c in source.components)
            {
                var cc = c is Transform ? (c is RectTransform ? RectTransform.Replace(copy.transform) : copy.transform) : (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                if (!(c is Transform)) copy.components.Add(cc);
                map[c] = cc;
                // Only local position and scale are copied onto a cloned plain `Transform`.
                // Unity's `Instantiate` also copies the rotation.
                cc.transform.localPosition = c.transform.localPosition;
                cc.transform.localScale = c.transform.localScale;
            }
            foreach (var child in source.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        /// <summary>Fills the component's empty serialized fields (lists, arrays, strings and
        /// [Serializable] classes) as Unity's serialization does for a new component.</summary>
        internal static void InitializeFields(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || !Serializable(t) || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                var value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                f.SetValue(target, value);
                if (!t.IsArray && t != typeof(string) && !(value is IList)) InitializeFields(value);
            }
        }

        static object New(Type type) => type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
            {
                if (!Serializable(f.FieldType)) continue;
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine")
            || (t.IsArray && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false));

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType) return value;
            var instance = New(value.GetType());
            CopyFields(value, instance, map);
            return instance;
        }
        #endregion
    }
}
