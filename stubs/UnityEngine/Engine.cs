// Stand-in for the game engine's player loop: the scene's roots, the lifecycle messages (Awake, OnEnable,
// Start, Update, OnGUI, OnDisable, OnDestroy), coroutines, deferred Destroy and Instantiate's copy.
// Engine itself is the stand-in's own driver: the start and the tests call it to build the scene and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static int FrameCount;

        /// <summary>An object outside the scene, as a prefab is: it gets no Awake, Update or Find.</summary>
        public static GameObject NewPrefab(string name) => new GameObject(name, false);

        /// <summary>Puts a root built outside the scene into it, as a scene load does, and wakes it.</summary>
        public static void Load(GameObject root)
        {
            root.rootInScene = true;
            roots.Add(root);
            if (root.Live) Activate(root);
        }

        /// <summary>Destroys the whole scene at once and restarts the clock.</summary>
        public static void Reset()
        {
            // Each object is only marked destroyed, and no OnDisable or OnDestroy is sent, unlike
            // a scene unload in Unity, which sends them.
            foreach (var g in roots.SelectMany(r => Tree(r, true)).ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            roots.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            FrameCount = 0;
            Time.time = 0;
            Input.EndFrame();
        }

        public static IEnumerable<GameObject> Roots => roots.ToList();

        internal static IEnumerable<GameObject> Tree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToList())
            {
                foreach (var g in Tree(child.gameObject, includeInactive)) yield return g;
            }
        }

        internal static IEnumerable<GameObject> LiveObjects() => roots.ToList().SelectMany(r => Tree(r, false)).Where(g => !g.destroyed);

        static IEnumerable<MonoBehaviour> LiveBehaviours() =>
            LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList();

        static int Order(MonoBehaviour mb) =>
            mb.GetType().GetCustomAttributes(typeof(DefaultExecutionOrder), true).Cast<DefaultExecutionOrder>().FirstOrDefault()?.order ?? 0;

        /// <summary>Awake (once) then OnEnable for each behaviour that is still on a live object.</summary>
        internal static void Wake(IEnumerable<MonoBehaviour> batch)
        {
            foreach (var mb in batch.OrderBy(Order).ToList())
            {
                if (mb.destroyed || !mb.gameObject.Live) continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (!mb.destroyed && mb.gameObject.Live) Call(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject go) =>
            Wake(Tree(go, false).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList());

        /// <summary>OnDisable for the live behaviours under go; their coroutines end.</summary>
        internal static void Deactivate(GameObject go)
        {
            if (!go.Live) return;
            foreach (var mb in Tree(go, false).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                StopCoroutines(mb);
                if (mb.awoken) Call(mb, "OnDisable");
            }
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            var go = t.gameObject;
            bool wasLive = go.Live;
            bool willLive = go.active && (parent == null ? go.InScene : parent.gameObject.Live);
            if (wasLive && !willLive) Deactivate(go);
            bool inScene = go.InScene;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else roots.Remove(go);
            t.parentTransform = parent;
            if (parent != null) parent.children.Add(t);
            else
            {
                go.rootInScene = inScene;
                if (inScene) roots.Add(go);
            }
            if (!wasLive && go.Live) Activate(go);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                Deactivate(go);
                var all = Tree(go, true).ToList();
                foreach (var mb in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                {
                    StopCoroutines(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                else roots.Remove(go);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.awoken && mb.gameObject.Live) Call(mb, "OnDisable");
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            return methods[(type, name)] = m;
        }

        /// <summary>Sends a message as the engine does: an exception is logged and the frame goes on.</summary>
        internal static void Call(MonoBehaviour mb, string message)
        {
            var m = Find(mb.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines.Where(c => c.owner == mb)) co.done = true;
        }

        /// <summary>Runs a coroutine to its next yield and notes what it waits on.</summary>
        internal static void Step(Coroutine co)
        {
            if (co.done) return;
            co.steppedFrame = FrameCount;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                return;
            }
            co.waitingOn = co.routine.Current;
            if (co.waitingOn is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }

        /// <summary>One frame of 1/60 s: Start, Update, coroutines, OnGUI, end-of-frame coroutines, then Destroy.</summary>
        public static void Frame()
        {
            FrameCount++;
            // Time moves on by a fixed 1/60 s per frame, however long the frame really takes,
            // unlike Unity, where Time.time follows the real clock.
            Time.time = FrameCount / 60f;
            foreach (var mb in LiveBehaviours().Where(b => !b.started))
            {
                mb.started = true;
                Call(mb, "Start");
            }
            // Only Start, Update and OnGUI are sent during a frame here; unlike Unity, there is no
            // FixedUpdate or LateUpdate.
            foreach (var mb in LiveBehaviours().Where(b => b.started))
            {
                if (!mb.destroyed && mb.gameObject.Live) Call(mb, "Update");
            }
            foreach (var co in coroutines.ToList())
            {
                // A coroutine moves on only after it yields null or a WaitForSeconds that has run
                // out (WaitForEndOfFrame is handled below). Unity waits on a yielded Coroutine and
                // treats other values as a one-frame wait. Here, any other yielded value leaves
                // the coroutine waiting for good.
                if (co.steppedFrame < FrameCount && (co.waitingOn == null || co.waitingOn is WaitForSeconds && co.resumeAt <= Time.time)) Step(co);
            }
            GUI.labels.Clear();
            // OnGUI is called once per frame here, unlike Unity, which calls it at least for the
            // layout and the repaint event of each frame.
            foreach (var mb in LiveBehaviours()) Call(mb, "OnGUI");
            foreach (var co in coroutines.ToList())
            {
                if (co.waitingOn is WaitForEndOfFrame) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            var doomed = pendingDestroy.ToList();
            pendingDestroy.Clear();
            doomed.ForEach(DestroyNow);
            Input.EndFrame();
        }
    }

    /// <summary>
    /// Instantiate's copy: new components (field initializers run), then every serialized field copied, with
    /// references inside the copied hierarchy pointing at the copies and events left empty.
    /// </summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            var source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
            }
            if (parent != null) Engine.Reparent(copy.transform, parent);
            else Engine.Load(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false) { active = source.active };
            map[source] = copy;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var cg = CopyTree(child.gameObject, map);
                cg.transform.parentTransform = to;
                to.children.Add(cg.transform);
            }
            return copy;
        }

        static readonly object Skip = new object();

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    var v = CopyValue(f.GetValue(from), f.FieldType, map);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        static object CopyValue(object v, Type fieldType, Dictionary<object, object> map)
        {
            if (typeof(Events.UnityEventBase).IsAssignableFrom(fieldType)) return Activator.CreateInstance(fieldType);
            // A null field stays null in the copy. Unity's serializer, by contrast, gives a field
            // of a plain serializable class a new instance instead of null.
            if (v == null || typeof(Delegate).IsAssignableFrom(fieldType)) return v == null ? null : Skip;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var arr = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(CopyValue(item, t.GetGenericArguments()[0], map));
                return list;
            }
            if (!t.IsSerializable) return Skip;
            var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            CopyFields(v, copy, t, map);
            return copy;
        }
    }
}
