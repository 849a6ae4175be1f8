// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): objects, hierarchy, life cycle messages, coroutines and Invoke, written from how
// the game's scripts use them. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        /// <summary>Takes effect at the end of the frame; until then the object still answers.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.destroyQueue.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
            {
                // Given an object that is not a root, this stub marks its root. Unity logs a
                // warning when DontDestroyOnLoad is given an object that is not a root.
                go.transform.root.gameObject.dontDestroy = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dontDestroy;
        Transform tr;

        public int layer;
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            tr = new Transform();
            tr.Attach(this);
            EngineHost.objects.Add(this);
            foreach (var t in types)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform))
                {
                    var rt = new RectTransform();
                    tr.CopyTo(rt);
                    components[0] = rt;
                    rt.gameObject = this;
                    tr = rt;
                }
                return tr;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.type) == null)
                {
                    AddComponent(req.type);
                }
            }
            var c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            if (activeInHierarchy)
            {
                EngineHost.Wake(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                }
            }
            for (int i = 0; i < go.tr.childCount; i++)
            {
                Collect(go.tr.GetChild(i).gameObject, list, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            // This stub walks every ancestor and does not check whether it is active. Unity's
            // GetComponentInParent skips inactive objects unless asked to include them.
            for (var t = tr; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                EngineHost.Activate(this);
            }
            else if (was && !activeInHierarchy)
            {
                EngineHost.Deactivate(this);
            }
        }

        public void SendMessage(string methodName)
        {
            // Only methods with no parameters are called. Nothing is logged when no component has
            // the method, whereas Unity's default SendMessage logs an error when there is no
            // receiver.
            foreach (var c in components.ToArray())
            {
                var m = EngineHost.FindMethod(c.GetType(), methodName);
                if (m != null && m.GetParameters().Length == 0)
                {
                    EngineHost.Invoke(m, c, null);
                }
            }
        }
    }

    public class Component : Object
    {
        protected Component()
        {
            Cloner.FillSerializable(this);
        }

        public GameObject gameObject { get; internal set; }

        internal virtual void Attach(GameObject go)
        {
            gameObject = go;
            go.components.Add(this);
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled)
                {
                    return;
                }
                m_Enabled = value;
                if (value && awoken && gameObject.activeInHierarchy)
                {
                    EngineHost.SendEnable(this);
                }
                else if (!value && enableSent)
                {
                    EngineHost.SendDisable(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.invokes.Add(new EngineHost.PendingInvoke { owner = this, method = methodName, at = Time.time + time });
        }

        public bool IsInvoking(string methodName)
        {
            return EngineHost.invokes.Exists(i => i.owner == this && i.method == methodName);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        }
    }

    public class ScriptableObject : Object
    {
        protected ScriptableObject()
        {
            Cloner.FillSerializable(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // This only runs the constructor. Unity's CreateInstance also sends Awake and OnEnable
            // to the new object.
            return new T();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitFor;
        internal int waitFrame;
        internal float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Runs the routine up to its next yield and records what it waits for.</summary>
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds ws)
                {
                    waitUntil = Time.time + ws.seconds;
                }
                else if (y is WaitForSecondsRealtime wr)
                {
                    waitUntil = Time.realtimeSinceStartup + wr.seconds;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
