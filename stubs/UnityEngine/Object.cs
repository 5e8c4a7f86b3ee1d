// Plain stand-in for the Unity engine: Object with fake null, the component bases, coroutine types, attributes.
// Folder overview: Engine.cs holds EngineHost (the host-facing class) and the frame loop, life cycle, scenes
// and Instantiate; the other files hold the Unity types the game calls, keeping their values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        // A destroyed Object equals null (and any other destroyed Object), as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { if (obj != null) Engine.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj != null) Engine.DestroyNow(obj); }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, t => { t.position = position; t.rotation = rotation; });
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                // A behaviour not yet awake wakes in its turn (Awake comes even when disabled).
                if (this is MonoBehaviour b && b.awoken) Engine.RefreshBehaviour(b);
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && !destroyed && owner.activeInHierarchy; } }
    }

    // Messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnTrigger*2D,
    // OnCollision*2D, OnApplicationFocus, SendMessage targets) are methods found by name: see Engine.Send.
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnabledCalled;
        [NonSerialized] internal List<Engine.Routine> routines = new List<Engine.Routine>();

        // Runs the routine to its first yield now; it stops when the GameObject is deactivated or destroyed.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var r = new Engine.Routine { body = routine };
            if (Engine.Advance(r)) routines.Add(r);
            return new Coroutine();
        }
    }

    public class ScriptableObject : Object { }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction { internal Coroutine() { } }
    public class AsyncOperation : YieldInstruction { internal AsyncOperation() { } }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class MultilineAttribute : Attribute { public MultilineAttribute(int lines = 3) { } }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
    // Only RequireComponent(typeof(RectTransform)) has an effect here (see GameObject.Attach).
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, NotEditable = 8, HideAndDontSave = 61 }
}
