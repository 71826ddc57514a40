// Stand-in for the Unity engine's player loop (messages, frames, coroutines, scenes, Instantiate), stepped by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt = float.NegativeInfinity;
        internal int lastFrame;
        internal bool done;
    }

    public static class Engine
    {
        /// <summary>Length of one simulated frame in unscaled seconds.</summary>
        public static float FixedDelta = 0.02f;
        /// <summary>Exceptions thrown by the game's messages, caught and logged as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<(CircleCollider2D, CircleCollider2D), bool> contacts = new Dictionary<(CircleCollider2D, CircleCollider2D), bool>();
        static string pendingScene;
        static bool loading;
        static int suppress;

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed);
        internal static IEnumerable<Component> AllComponents() => objects.ToList().SelectMany(g => g.components.ToList()).Where(c => !c.destroyed);

        #region host API
        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>Loads a scene at once: builds it with no messages, then wakes every active object.</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(root);
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy) Activate(go);
        }

        /// <summary>Runs frames for the given scaled-independent span of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FixedDelta);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            Time.frameCount++;
            // Every frame lasts exactly FixedDelta unscaled seconds (0.02 by default, so Run(1)
            // steps 50 frames), while Unity measures each frame's real duration, so deltaTime
            // varies there.
            Time.deltaTime = FixedDelta * Time.timeScale;
            Time.time += Time.deltaTime;

            for (int pass = 0; pass < 10; pass++)
            {
                var starting = Behaviours().Where(b => b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy).ToList();
                if (starting.Count == 0) break;
                foreach (var b in starting)
                    if (!b.destroyed && !b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            }

            Triggers();

            // Only Update is sent here; FixedUpdate and LateUpdate, which Unity also calls every
            // frame, are never sent by this stub.
            foreach (var b in Behaviours().ToList())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");

            foreach (var co in coroutines.ToList())
                if (!co.done && co.lastFrame < Time.frameCount && Time.time >= co.resumeAt) Resume(co);
            coroutines.RemoveAll(c => c.done);

            foreach (var a in AllComponents().OfType<Animator>())
                if (a.isActiveAndEnabled) a.normalizedTime += Time.deltaTime * a.speed;

            // OnGUI is sent once per frame here, while Unity sends it at least twice per frame,
            // for layout and repaint, plus once per input event.
            GUI.drawn.Clear();
            foreach (var b in Behaviours().ToList())
                if (b.awoken && !b.destroyed && b.isActiveAndEnabled) Call(b, "OnGUI");

            Input.EndFrame();

            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (o is GameObject g) DestroyNow(g);
                else if (o is Component c) DestroyComponent(c);
            }

            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>Quits as the application would: pause and quit messages, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (var b in Behaviours().Where(b => b.awoken).ToList()) Call(b, "OnApplicationPause", true);
            foreach (var b in Behaviours().Where(b => b.awoken).ToList()) Call(b, "OnApplicationQuit");
            foreach (var root in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(root);
        }

        /// <summary>Destroys everything and starts the clock again (for a new run in the same process).</summary>
        public static void Reset(int seed = 0)
        {
            foreach (var root in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(root);
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            contacts.Clear();
            scenes.Clear();
            pendingScene = null;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Clear();
            GUI.drawn.Clear();
            Random.InitState(seed);
            Exceptions.Clear();
        }
        #endregion

        internal static void LoadLevel(string name) => pendingScene = name;

        static IEnumerable<MonoBehaviour> Behaviours() => AllComponents().OfType<MonoBehaviour>();

        #region lifecycle
        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            FillSerializable(c, 0);
            go.components.Add(c);
            if (lifecycle && !loading && suppress == 0 && go.activeInHierarchy) Activate(go);
            return c;
        }

        internal static void ChangeActivity(GameObject go, Action change)
        {
            var subtree = go.Subtree(true).ToList();
            var before = subtree.Select(g => g.activeInHierarchy).ToList();
            change();
            if (loading || suppress > 0) return;
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].activeInHierarchy;
                if (now == before[i] || subtree[i].destroyed) continue;
                if (now) Activate(subtree[i]); else Deactivate(subtree[i]);
            }
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c.destroyed || !go.activeInHierarchy) continue;
                c.OnBecameActive();
                if (!c.awoken)
                {
                    c.awoken = true;
                    if (c is MonoBehaviour) Call(c, "Awake");
                }
                if (c is Behaviour b && b.enabled && !b.enableSent && go.activeInHierarchy)
                {
                    b.enableSent = true;
                    if (b is MonoBehaviour) Call(b, "OnEnable");
                }
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.enableSent)
                {
                    b.enableSent = false;
                    if (b is MonoBehaviour) Call(b, "OnDisable");
                }
                if (b is MonoBehaviour mb) StopCoroutines(mb, null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || suppress > 0 || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enableSent) { b.enableSent = true; if (b is MonoBehaviour) Call(b, "OnEnable"); }
            else if (!b.enabled && b.enableSent) { b.enableSent = false; if (b is MonoBehaviour) Call(b, "OnDisable"); }
        }

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.keepOnLoad = true;
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            if (go.activeInHierarchy) Deactivate(go);
            foreach (var c in go.components.ToList()) DestroyComponent(c);
            go.destroyed = true;
            go.transform.Detach();
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.enableSent) { b.enableSent = false; if (b is MonoBehaviour) Call(b, "OnDisable"); }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }
        #endregion

        #region messages
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            methodCache[key] = found;
            return found;
        }

        static void Call(Component c, string name, params object[] args)
        {
            var m = FindMethod(c.GetType(), name, args.Length);
            if (m != null) Invoke(m, c, args);
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>A method taking the value is preferred; one without parameters is called too.</summary>
        internal static bool SendMessage(MonoBehaviour target, string name, object value)
        {
            var m = FindMethod(target.GetType(), name, 1);
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Invoke(m, target, new[] { value });
                return true;
            }
            m = FindMethod(target.GetType(), name, 0);
            if (m == null) return false;
            Invoke(m, target, new object[0]);
            return true;
        }
        #endregion

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var co in coroutines)
                if (ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName)) co.done = true;
        }

        static void Resume(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.resumeAt = float.NegativeInfinity;
            try
            {
                while (co.stack.Count > 0)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                    // Any other yielded value, including a Coroutine returned by StartCoroutine,
                    // just waits one frame here, whereas Unity waits until that coroutine has
                    // finished.
                    if (top.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e) { Report(e); }
            co.done = true;
        }
        #endregion

        #region triggers
        static void Triggers()
        {
            var colliders = AllComponents().OfType<CircleCollider2D>().Where(c => c.isActiveAndEnabled).ToList();
            var now = new List<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].gameObject != colliders[j].gameObject && colliders[i].Overlaps(colliders[j]))
                        now.Add((colliders[i], colliders[j]));

            var nowSet = new HashSet<(CircleCollider2D, CircleCollider2D)>(now);
            foreach (var pair in contacts.Keys.ToList())
            {
                if (nowSet.Contains(pair)) continue;
                contacts.Remove(pair);
                // A collider that was disabled or deactivated leaves its pairs with no exit message.
                if (pair.Item1.isActiveAndEnabled && pair.Item2.isActiveAndEnabled && !pair.Item1.destroyed && !pair.Item2.destroyed)
                    SendPair(pair, "OnTriggerExit2D");
            }
            foreach (var pair in now)
            {
                bool stay = contacts.ContainsKey(pair);
                contacts[pair] = true;
                SendPair(pair, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
        }

        static void SendPair((CircleCollider2D a, CircleCollider2D b) pair, string message)
        {
            foreach (var mb in pair.a.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(mb, message, pair.b);
            foreach (var mb in pair.b.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(mb, message, pair.a);
        }
        #endregion

        #region instantiate
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            suppress++;
            GameObject clone;
            try
            {
                clone = CloneObject(source, map);
                clone.name = source.name + "(Clone)";
                clone.transform.localPosition = position ?? source.transform.position;
                clone.transform.localRotation = rotation ?? source.transform.rotation;
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            }
            finally { suppress--; }
            if (!loading)
                foreach (var go in clone.Subtree(true).ToList())
                    if (go.activeInHierarchy) Activate(go);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, activeSelfFlag = source.activeSelfFlag };
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = AddComponent(go, c.GetType(), false);
                if (c is Behaviour b) ((Behaviour)copy).CopyEnabled(b);
                if (c is Collider col) ((Collider)copy).enabled = col.enabled;
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
                CloneObject(child.gameObject, map).transform.AttachRaw(go.transform);
            return go;
        }

        /// <summary>
        /// Only public instance fields count here; private fields marked [SerializeField], which
        /// Unity also serializes, are neither filled nor copied, so a clone's private fields keep
        /// the values its constructor gives them.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly && !f.IsNotSerialized && IsSerialized(f.FieldType));

        static bool IsUserSerializable(Type t) =>
            t.IsClass && t.IsSerializable && !t.IsArray && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !(t.Namespace ?? "").StartsWith("System");

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>
        /// Every value type counts as serialized here, though Unity skips structs without
        /// [Serializable] apart from its own types, and arrays or lists of arrays or lists are
        /// accepted although Unity does not serialize them.
        /// </summary>
        static bool IsSerialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsUserSerializable(t)
            || (t.IsArray && IsSerialized(t.GetElementType())) || (IsList(t) && IsSerialized(t.GetGenericArguments()[0]));

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when IsList(value.GetType()):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType) return value;
            var instance = NewSerializable(value.GetType());
            CopyFields(value, instance, map);
            return instance;
        }

        static object NewSerializable(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>As Unity's serializer does, a public list, array, string or [Serializable] value is never null.</summary>
        static void FillSerializable(object obj, int depth)
        {
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null || f.FieldType.IsValueType) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (IsUserSerializable(t) && depth < 5)
                {
                    var value = NewSerializable(t);
                    FillSerializable(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }
        #endregion
    }
}
