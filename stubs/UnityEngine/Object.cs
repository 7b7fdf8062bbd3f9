// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// transforms and MonoBehaviour messages, with Unity's lifecycle. Engine.cs runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>A destroyed object equals null and is false, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>The object leaves the scene at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is queued here, so passing a component does nothing, whereas
            // Unity's Destroy removes that component from its object.
            if (obj is GameObject go && !Engine.toDestroy.Contains(go)) Engine.toDestroy.Add(go);
        }

        /// <summary>Clones the whole hierarchy; references inside it point at the clone's own parts.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = original.cloneInto(null, map);
            foreach (Object part in map.Values) remap(part, map);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (clone.activeSelf) clone.wake();
            return clone;
        }

        /// <summary>Points each field of a cloned part that held a part of the original at the clone's own.</summary>
        static void remap(Object part, Dictionary<Object, Object> map)
        {
            for (Type t = part.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(part) is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(part, mapped);
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(go => go.activeInHierarchy && !Engine.toDestroy.Contains(go))
                .SelectMany(go => go.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>An empty object for a clone, which copies its components itself.</summary>
        GameObject(bool clone) { }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>This object's components and those of its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        /// <summary>Becoming active wakes the scripts below (Awake once, then OnEnable); becoming inactive disables them.</summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) wake();
            else if (was && !activeInHierarchy) disable();
        }

        internal void wake()
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray()) mb.wake();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.wake();
        }

        internal void disable()
        {
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>()) mb.send("OnDisable");
        }

        internal GameObject cloneInto(Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(true) { name = parent is null ? name + "(Clone)" : name, layer = layer, activeSelf = activeSelf };
            map[this] = clone;
            foreach (Component c in components)
            {
                Component copy = c.copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            Engine.objects.Add(clone);
            clone.transform.SetParent(parent, false);
            foreach (Transform child in transform.children) child.gameObject.cloneInto(clone.transform, map);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// Every field is copied shallowly, private and non-serialized ones included, so a List
        /// field stays shared with the original. Unity's Instantiate copies only serialized fields
        /// and gives serialized lists and arrays their own copies.
        /// </summary>
        internal virtual Component copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => _parent;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        internal Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent is null) { localPosition = value; return; }
                Vector3 local = Quaternion.Inverse(_parent.rotation) * (value - _parent.position), s = _parent.lossyScale;
                localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        internal override Component copy()
        {
            var t = (Transform)base.copy();
            t._parent = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    /// <summary>
    /// Scripts. The engine calls their messages by name, on the runtime type or its bases, public or
    /// not, so a message of a subclass hides the same message of its base.
    /// </summary>
    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal bool awoken, started;
        internal List<Invocation> invocations = new List<Invocation>();

        internal class Invocation
        {
            public string method;
            public float time, repeatRate;
        }

        internal void wake()
        {
            if (!awoken)
            {
                awoken = true;
                send("Awake");
            }
            send("OnEnable");
        }

        internal void send(string message, object argument = null)
        {
            if (destroyed) return;
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == (argument == null ? 0 : 1));
                messages[key] = method;
            }
            try
            {
                method?.Invoke(this, argument == null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invocations.Add(new Invocation { method = methodName, time = Time.time + time, repeatRate = repeatRate });

        public void CancelInvoke() => invocations.Clear();

        public void CancelInvoke(string methodName) => invocations.RemoveAll(i => i.method == methodName);

        /// <summary>Calls what is due by now; a repeating call stays for its next turn.</summary>
        internal void runInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (!invocations.Contains(i) || i.time > Time.time + 0.0001f) continue;
                if (i.repeatRate > 0) i.time += i.repeatRate;
                else invocations.Remove(i);
                send(i.method);
            }
        }

        internal override Component copy()
        {
            var mb = (MonoBehaviour)base.copy();
            mb.awoken = mb.started = false;
            mb.invocations = new List<Invocation>();
            return mb;
        }
    }

    /// <summary>Marks a serialized field that the inspector hides.</summary>
    public class HideInInspector : Attribute { }
}
