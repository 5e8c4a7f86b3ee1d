// Plain stand-in for the Unity engine: EngineHost, the only non-Unity API (host and tests drive the engine
// through it), and the engine core (frame loop, life cycle, messages, destruction, scenes, Instantiate).
// Call Reset first: it sets Application.persistentDataPath, which PlayerPrefs needs.
// Debug.Log lines reach Log as they are; LogWarning and LogError get a "Warning: " / "Error: " prefix.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum ContactPhase { Enter, Stay, Exit }

    public static class EngineHost
    {
        // Clears the engine: destroys every object (DontDestroyOnLoad ones too, with OnDisable/OnDestroy) without
        // running more frames, drops pending destroys and scene loads and the loaded assets, resets Time, Input,
        // PlayerPrefs' in-memory state and loadedLevelName; sets Application.persistentDataPath.
        // Registered scenes/prefabs stay.
        public static void Reset(string persistentDataPath)
        {
            while (Engine.roots.Count > 0) Engine.DestroyNow(Engine.roots[Engine.roots.Count - 1]);
            Engine.pendingDestroy.Clear();
            Engine.pendingLoads.Clear();
            Engine.assets.Clear();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Clear();
            PlayerPrefs.prefs = null;
            Application.persistentDataPath = persistentDataPath;
            Application.loadedLevelName = "";
        }

        // A scene: `build` creates its objects. While it runs no Awake/OnEnable is called; after it returns,
        // Awake+OnEnable run for every active object.
        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        // A prefab: built on first Resources.Load(path), and again after a single scene load; objects created
        // inside are assets (no life cycle, in no scene, not found by Find). Instantiate makes live copies.
        public static void RegisterPrefab(string path, Func<GameObject> build) { Engine.prefabs[path] = build; }

        // One frame: real time += s; Time.deltaTime = s * timeScale. Order: scene loads asked for outside a
        // frame, Start (pending), Update, coroutines, LateUpdate, deferred Destroys, scene loads.
        public static void Step(float realSeconds) { Engine.Frame(realSeconds); }

        // GetKeyDown/GetMouseButtonDown: pressed since the previous frame.
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void SetMouse(bool down, Vector3 screenPosition) { Input.SetMouse(down, screenPosition); }

        // Trigger messages (OnTriggerEnter2D/Stay2D/Exit2D(Collider2D other)) when either object's Collider2D is a
        // trigger, else OnCollisionEnter2D/Stay2D(Collision2D) (Exit: nothing); sent to both, each with the other.
        // False, and nothing sent, when their layers don't collide.
        public static bool Contact(GameObject a, GameObject b, ContactPhase phase)
        {
            if (Physics2D.GetIgnoreLayerCollision(a.layer, b.layer)) return false;
            var ca = a.GetComponent<Collider2D>();
            var cb = b.GetComponent<Collider2D>();
            bool trigger = (ca != null && ca.isTrigger) || (cb != null && cb.isTrigger);
            Deliver(a, b, cb, trigger, phase);
            Deliver(b, a, ca, trigger, phase);
            return true;
        }

        static void Deliver(GameObject to, GameObject other, Collider2D otherCollider, bool trigger, ContactPhase phase)
        {
            if (to == null || !to.activeInHierarchy) return;
            if (trigger) Engine.SendAll(to, "OnTrigger" + phase + "2D", otherCollider);
            else if (phase != ContactPhase.Exit) Engine.SendAll(to, "OnCollision" + phase + "2D", new Collision2D(to, other, otherCollider));
        }

        // OnApplicationFocus(bool) on every behaviour of the active objects.
        public static void SetFocus(bool focus)
        {
            foreach (var b in Engine.Behaviours())
                if (b.gameObject.activeInHierarchy) Engine.Send(b, "OnApplicationFocus", focus);
        }

        // Debug.Log/LogWarning/LogError and exceptions thrown by scripts' messages and coroutines.
        public static Action<string> Log = Console.WriteLine;
    }

    static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(string name, bool additive)> pendingLoads = new List<(string, bool)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static bool buildingPrefab, buildingScene;
        static readonly Dictionary<(Type, string), (MethodInfo method, int args)> messages = new Dictionary<(Type, string), (MethodInfo, int)>();

        // Every scene object, depth first, a snapshot.
        internal static List<GameObject> All()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Collect(r.transform, list);
            return list;
        }
        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var c in t.children) Collect(c, list);
        }
        internal static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in All()) foreach (var c in go.components) if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        // ---- messages ----
        // Methods only (not fields), public or private, declared on the class or inherited; the most derived wins.
        internal static bool Send(MonoBehaviour b, string name, object arg = null)
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, name), out var m))
            {
                for (var t = type; m.method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) { m = (mi, mi.GetParameters().Length); break; }
                messages[(type, name)] = m;
            }
            if (m.method == null) return false;
            try
            {
                if (m.method.Invoke(b, m.args == 0 ? null : new[] { arg }) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (Exception e) { EngineHost.Log((e is TargetInvocationException ? e.InnerException : e).ToString()); }
            return true;
        }

        internal static bool SendAll(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed) any |= Send(b, name, arg);
            return any;
        }

        // ---- life cycle ----
        // Brings every behaviour of the object and its children in line with its activation: Awake once when first
        // live and active, OnEnable/OnDisable on changes; coroutines stop when the object is inactive.
        internal static void Refresh(GameObject go)
        {
            if (buildingScene || go.isAsset || go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b) RefreshBehaviour(b);
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour b)
        {
            var go = b.gameObject;
            if (buildingScene || go.isAsset || b.destroyed || go.dying) return;
            if (!b.awoken && go.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            bool on = b.awoken && b.enabled && !b.destroyed && go.activeInHierarchy;
            if (on && !b.onEnabledCalled) { b.onEnabledCalled = true; Send(b, "OnEnable"); }
            else if (!on && b.onEnabledCalled) { b.onEnabledCalled = false; Send(b, "OnDisable"); }
            if (!go.activeInHierarchy) b.routines.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.dying) return;
                var tree = new List<GameObject>();
                Collect(go.transform, tree);
                foreach (var g in tree) g.dying = true;
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.onEnabledCalled) { b.onEnabledCalled = false; b.routines.Clear(); Send(b, "OnDisable"); }
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                var parent = go.transform.parentTransform;
                if (parent is not null) parent.children.Remove(go.transform);
                else roots.Remove(go);
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    if (b.onEnabledCalled) { b.onEnabledCalled = false; Send(b, "OnDisable"); }
                    b.routines.Clear();
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        // ---- frame loop ----
        internal sealed class Routine
        {
            internal IEnumerator body;
            internal int resumeFrame;
            internal float resumeTime;
        }

        // Runs a coroutine to its next yield; false when it has ended (or thrown, which is logged).
        internal static bool Advance(Routine r)
        {
            try { if (!r.body.MoveNext()) return false; }
            catch (Exception e) { EngineHost.Log(e.ToString()); return false; }
            r.resumeFrame = Time.frameCount + 1;
            r.resumeTime = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
            return true;
        }

        internal static void Frame(float realSeconds)
        {
            Time.realtimeSinceStartup += realSeconds;
            Time.deltaTime = realSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            LoadPending();
            foreach (var b in Behaviours())
                if (b.onEnabledCalled && !b.started && !b.destroyed) { b.started = true; Send(b, "Start"); }
            foreach (var b in Behaviours())
                if (b.onEnabledCalled && b.started && !b.destroyed) Send(b, "Update");
            foreach (var b in Behaviours())
                foreach (var r in b.routines.ToArray())
                    if (b.routines.Contains(r) && Time.frameCount >= r.resumeFrame && Time.time >= r.resumeTime && !Advance(r))
                        b.routines.Remove(r);
            foreach (var b in Behaviours())
                if (b.onEnabledCalled && b.started && !b.destroyed) Send(b, "LateUpdate");
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            LoadPending();
            Input.EndFrame();
        }

        // ---- scenes ----
        internal static void RequestLoad(string name, bool additive)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLoads.Add((name, additive));
        }

        static void LoadPending()
        {
            while (pendingLoads.Count > 0)
            {
                var (name, additive) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (!additive)
                {
                    foreach (var go in roots.ToArray()) if (!go.dontDestroyOnLoad) DestroyNow(go);
                    // Unity unloads the assets nothing uses any more on a single load, so a prefab (with what it
                    // holds, e.g. a character's skill set) is read afresh by the next Resources.Load.
                    foreach (var path in prefabs.Keys) assets.Remove(path);
                    Application.loadedLevelName = name;
                }
                buildingScene = true;
                try { scenes[name](); }
                finally { buildingScene = false; }
                foreach (var go in roots.ToArray()) Refresh(go);
            }
        }

        // ---- Instantiate ----
        // A deep copy of the object's GameObject tree: fresh components of the same types, serialized fields copied,
        // references into the copied tree pointed at the copies; then the live active copy gets Awake/OnEnable.
        internal static Object Clone(Object original, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? ((Component)original).gameObject;
            var copy = CopyTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            place?.Invoke(copy.transform);
            Refresh(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            if (src.transform is RectTransform srt) ((RectTransform)go.Attach(typeof(RectTransform))).sizeDelta = srt.sizeDelta;
            if (parent is not null)
            {
                roots.Remove(go);
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            go.SetActiveField(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = go.Attach(c.GetType());
            foreach (var child in src.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        // Unity's rules: instance fields that are public or [SerializeField] (every field of the engine's own
        // types), not [NonSerialized], not readonly, of a serializable type.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)
                        && (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsValueType || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return v;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var e in l) list.Add(CopyValue(e, map));
                    return list;
            }
            if (v.GetType().IsValueType) return v;
            var instance = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, instance, map);
            return instance;
        }
    }
}
