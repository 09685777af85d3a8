// Stand-in for the Unity engine (UnityEngine): the player loop, headless, on a simulated clock.
// The start program and the tests drive it: Engine.Step() runs one frame (Start, FixedUpdate, Update,
// Invoke, coroutines, LateUpdate, then the end of the frame with Destroy and scene loads).
// It also sends the lifecycle messages and fills the fields that a scene or prefab would wire.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Simulated seconds per frame.</summary>
        public const float FrameTime = 1f / 30f;
        /// <summary>How many elements a wired array or list of objects gets.</summary>
        const int WiredArrayLength = 4;

        internal static bool buildingAsset;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static int wiringDepth;

        class InvokeCall { public MonoBehaviour owner; public string method; public float time; public float rate; }

        public static int FrameCount { get; private set; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            FrameCount++;
            foreach (var b in behaviours.ToList())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; CallMessage(b, "Start", null); }
            // One physics step per frame.
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) CallMessage(b, "FixedUpdate", null);
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) CallMessage(b, "Update", null);
            foreach (var call in invokes.ToList())
            {
                if (!invokes.Contains(call) || Time.time < call.time) continue;
                if (!call.owner) { invokes.Remove(call); continue; }
                if (call.rate < 0) invokes.Remove(call); else call.time += Math.Max(call.rate, FrameTime);
                CallMessage(call.owner, call.method, null);
            }
            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && c.Ready()) Advance(c);
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate", null);
            EndOfFrame();
            Input.EndFrame();
            // The clock gains exactly FrameTime per frame, however long the frame's work takes,
            // unlike Unity, where the time step follows real elapsed time; so a WaitForSeconds(1f)
            // resumes after about 30 frames.
            Time.Advance(FrameTime);
        }

        /// <summary>Runs frames until the condition holds or the frames run out; true when it holds.</summary>
        public static bool Run(int frames, Func<bool> until = null)
        {
            for (int i = 0; i < frames; i++)
            {
                if (until != null && until()) return true;
                Step();
            }
            return until != null && until();
        }

        /// <summary>Destroys every object and clears the loop, the clock and the scene, so that a new run starts clean.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
            pendingScene = null; pendingOperation = null;
            SceneManagement.SceneManager.Clear();
            Time.ResetClock();
            Input.EndFrame();
        }

        static void EndOfFrame()
        {
            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && c.Waiting is WaitForEndOfFrame) Advance(c);
            foreach (var entry in toDestroy.ToList())
                if (entry.Value <= Time.time) { toDestroy.Remove(entry); DestroyNow(entry.Key); }
            if (pendingScene != null)
            {
                string scene = pendingScene; var op = pendingOperation;
                pendingScene = null; pendingOperation = null;
                foreach (var go in objects.ToList())
                    if (go.transform.parent == null && !go.keptOnLoad && !go.isAsset) DestroyNow(go);
                Time.levelLoaded = Time.time;
                SceneManagement.SceneManager.Loaded(scene);
                if (op != null) op.Finish();
            }
        }

        internal static void LoadScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            pendingOperation = op;
        }

        #region objects
        internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }

        internal static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return Objects().Where(g => g.activeInHierarchy).Cast<Object>();
            return Objects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).Cast<Object>();
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child passed in keeps its whole root hierarchy through scene loads, unlike Unity,
            // whose DontDestroyOnLoad acts only on root objects.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        internal static void Added(Component c)
        {
            var mb = c as MonoBehaviour;
            if (c.gameObject.isAsset || mb == null) return;
            Wire(mb);
            behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; CallMessage(mb, "Awake", null); }
            if (mb.enabled && !mb.destroyed) CallMessage(mb, "OnEnable", null);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            var list = new List<MonoBehaviour>();
            CollectChanged(go, list, true);
            foreach (var mb in list)
            {
                if (mb.destroyed) continue;
                if (active) Wake(mb);
                else
                {
                    if (mb.enabled && mb.awoken) CallMessage(mb, "OnDisable", null);
                    StopCoroutines(mb, co => true);
                }
            }
        }

        static void CollectChanged(GameObject go, List<MonoBehaviour> list, bool top)
        {
            if (!top && !go.activeSelf_) return;
            list.AddRange(go.components.OfType<MonoBehaviour>());
            foreach (var child in go.transform.children.ToList()) CollectChanged(child.gameObject, list, false);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken) return;
            CallMessage(mb, enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!obj) return;
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c, go.activeInHierarchy);
                go.destroyed = true;
                if (go.transform.parent_ != null) go.transform.parent_.children.Remove(go.transform);
                go.transform.parent_ = null;
                objects.Remove(go);
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                DestroyComponent(component, component.gameObject.activeInHierarchy);
                component.gameObject.components.Remove(component);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && mb.awoken)
            {
                if (active && mb.enabled) CallMessage(mb, "OnDisable", null);
                CallMessage(mb, "OnDestroy", null);
            }
            c.destroyed = true;
            if (!ReferenceEquals(mb, null)) { behaviours.Remove(mb); StopCoroutines(mb, co => true); invokes.RemoveAll(i => i.owner == mb); }
        }
        #endregion

        #region instantiate
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var woken = new List<MonoBehaviour>();
            var clone = CloneTree(source, map);
            foreach (var pair in map) Remap(pair.Value, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            foreach (var mb in map.Values.OfType<MonoBehaviour>())
            {
                behaviours.Add(mb);
                if (mb.gameObject.activeInHierarchy) woken.Add(mb);
            }
            foreach (var mb in woken) Wake(mb);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag; go.layer = source.layer;
            go.activeSelf_ = source.activeSelf_;
            go.placeholder = source.placeholder;
            map[source] = go;
            if (source.transform is RectTransform)
            {
                var rect = new RectTransform();
                go.ReplaceTransform(rect);
                var from = (RectTransform)source.transform;
                rect.sizeDelta = from.sizeDelta; rect.anchorMin = from.anchorMin; rect.anchorMax = from.anchorMax;
                rect.pivot = from.pivot; rect.offsetMin = from.offsetMin; rect.offsetMax = from.offsetMax;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                var mb = copy as MonoBehaviour;
                if (mb != null) { mb.awoken = false; mb.started = false; ResetUnserialized(mb); }
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.parent_ = go.transform;
                go.transform.children.Add(childClone.transform);
            }
            return go;
        }

        /// <summary>
        /// As Unity makes a copy anew and copies only what it serializes, a copy's fields that are
        /// neither public nor [SerializeField] take their initial values.
        /// </summary>
        static void ResetUnserialized(MonoBehaviour copy)
        {
            var stubs = typeof(Engine).Assembly;
            object fresh = null;
            // Only non-public fields are walked, so public fields, [NonSerialized] ones included,
            // keep the original's values in the copy, unlike Unity, which gives a [NonSerialized]
            // field its initial value.
            for (var type = copy.GetType(); type != null && type.Assembly != stubs; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(SerializeField)) && !field.IsNotSerialized) continue;
                    fresh = fresh ?? Activator.CreateInstance(copy.GetType(), true);
                    field.SetValue(copy, field.GetValue(fresh));
                }
        }

        /// <summary>
        /// A clone's UnityEvent fields get a new, empty event, so listeners set on the original are
        /// not carried over, unlike Unity, which copies an event's persistent listeners.
        /// </summary>
        static void Remap(Object target, Dictionary<Object, Object> map)
        {
            if (target is GameObject || target is Transform) return;
            for (var type = target.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(target);
                    if (value == null) continue;
                    if (value is Object o)
                    {
                        if (map.TryGetValue(o, out var mapped)) field.SetValue(target, mapped);
                    }
                    else if (value is UnityEventBase)
                        field.SetValue(target, Activator.CreateInstance(value.GetType()));
                    else if (value is Array array)
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                        field.SetValue(target, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                        field.SetValue(target, copy);
                    }
                }
            }
        }
        #endregion

        #region wiring
        /// <summary>
        /// Fills the fields that a scene or prefab would wire (public and [SerializeField] fields of
        /// engine object types, and arrays and lists of them) that are still empty: a child object
        /// carrying the asked component, or a blank asset.
        /// </summary>
        internal static void Wire(MonoBehaviour mb)
        {
            // Unity leaves an unassigned reference field null; here it is filled. Wire calls
            // nested inside one another run at most four deep: a fifth returns at once and leaves
            // its fields as they are.
            if (wiringDepth > 3) return;
            wiringDepth++;
            try
            {
                var stubs = typeof(Engine).Assembly;
                for (var type = mb.GetType(); type != null && type.Assembly != stubs; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsInitOnly || field.IsNotSerialized || field.IsDefined(typeof(HideInInspector))) continue;
                        if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                        var ft = field.FieldType;
                        // An array of a set length has its empty slots filled, as the inspector shows them.
                        if (field.GetValue(mb) is Array slots && slots.Length > 0 && IsWirable(ft.GetElementType()))
                        {
                            for (int i = 0; i < slots.Length; i++) if (slots.GetValue(i) == null) slots.SetValue(Make(ft.GetElementType(), field.Name + i, mb), i);
                            continue;
                        }
                        // A field that already holds an empty array or list counts as unset and
                        // gets WiredArrayLength new entries; for a field named targets they are
                        // named targets0 to targets3.
                        if (field.GetValue(mb) != null && !(field.GetValue(mb) is ICollection col && col.Count == 0)) continue;
                        if (ft.IsArray && IsWirable(ft.GetElementType()))
                        {
                            var array = Array.CreateInstance(ft.GetElementType(), WiredArrayLength);
                            for (int i = 0; i < array.Length; i++) array.SetValue(Make(ft.GetElementType(), field.Name + i, mb), i);
                            field.SetValue(mb, array);
                        }
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsWirable(ft.GetGenericArguments()[0]))
                        {
                            var list = (IList)Activator.CreateInstance(ft);
                            for (int i = 0; i < WiredArrayLength; i++) list.Add(Make(ft.GetGenericArguments()[0], field.Name + i, mb));
                            field.SetValue(mb, list);
                        }
                        else if (IsWirable(ft))
                            field.SetValue(mb, Make(ft, field.Name, mb));
                    }
                }
            }
            finally { wiringDepth--; }
        }

        static bool IsWirable(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Object)
                && type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(Behaviour);
        }

        static Object Make(Type type, string name, MonoBehaviour owner)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                // A wired object stands for one the scene holds: a placeholder, it answers
                // GetComponent<T> with a new T.
                child.placeholder = true;
                if (type == typeof(GameObject)) return child;
                if (type == typeof(Transform)) return child.transform;
                var c = child.GetComponent(type) ?? child.AddComponent(type);
                c.BuildDefault();
                return c;
            }
            return Blank(type, name);
        }

        /// <summary>A blank asset of the asked type: the stand-in for missing art.</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                buildingAsset = true;
                try { return new GameObject(name) { placeholder = true }; }
                finally { buildingAsset = false; }
            }
            if (typeof(Component).IsAssignableFrom(type))
                return ((GameObject)Blank(typeof(GameObject), name)).GetComponent(type);
            try
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            catch (MissingMethodException) { return null; }
        }
        #endregion

        #region messages
        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                methods[key] = method;
            }
            return method;
        }

        internal static void CallMessage(MonoBehaviour mb, string name, object arg)
        {
            var method = FindMethod(mb.GetType(), name);
            if (method == null) return;
            try
            {
                var result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message whose method returns an enumerator starts it as a coroutine, Update
                // and Invoke calls included, unlike Unity, which does this only for Start and a
                // few other messages.
                if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        #endregion

        #region coroutines and invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.Stack.Count == 0) { Finish(co); return; }
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved) { co.Stack.Pop(); continue; }
                var yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction)) { co.Stack.Push(nested); continue; }
                co.Wait(yielded);
                return;
            }
        }

        static void Finish(Coroutine co) { co.Done = true; coroutines.Remove(co); }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines.Where(c => c.Owner == owner && match(c)).ToList()) Finish(co);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        #endregion
    }
}
