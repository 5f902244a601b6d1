// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform, with the hierarchy, Unity's null equality for destroyed objects, Instantiate and the
// script messages. Not the engine: there is no renderer and no editor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Object
    {
        internal bool _destroyed;
        string _name = string.Empty;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a._destroyed;
            bool bNull = ReferenceEquals(b, null) || b._destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Object && this == (Object)obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Deep copy of a GameObject (or a component's GameObject) and its hierarchy; the copy
        /// is a scene object named with "(Clone)", at the original's world pose.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Engine.Clone(go, null);
            copy.name = go.name + "(Clone)";
            copy.transform.position = go.transform.position;
            copy.transform.rotation = go.transform.rotation;
            copy.transform.localScale = go.transform.localScale;
            Engine.Activate(copy);
            // For a component, this returns the copy's first component of the same type. Unity
            // returns the counterpart of the original component, which differs when an object
            // carries two components of that type.
            if (original is Component) return copy.GetComponent(original.GetType());
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>
        /// This destroys at once. Unity's Destroy waits until the end of the current frame, so
        /// there the object stays usable for the rest of that frame.
        /// </summary>
        public static void Destroy(Object obj) { DestroyImmediate(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            GameObject go = obj as GameObject;
            // No OnDisable or OnDestroy message reaches the destroyed scripts here, unlike Unity,
            // which sends both.
            if (go != null)
            {
                go.transform.SetParent(null, false);
                Engine.Roots.Remove(go);
                foreach (var t in go.transform.Walk()) { t.gameObject.MarkDestroyed(); }
            }
            else if (obj is Component c)
            {
                // Unity refuses to destroy a Transform, but this stub has no such check. It would
                // remove the object's entry at index 0.
                c.gameObject._components.Remove(c);
                c._destroyed = true;
            }
            else obj._destroyed = true;
        }

        /// <summary>
        /// This does nothing here. In Unity it keeps the object alive through later scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        /// <summary>True for prefab templates loaded from Resources: they are not in the scene.</summary>
        internal bool _isAsset;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t._gameObject = this;
            _components.Add(t);
            Engine.Roots.Add(this);
        }

        internal GameObject(string name, bool asset) : this(name)
        {
            _isAsset = asset;
            if (asset) Engine.Roots.Remove(this);
        }

        public Transform transform { get { return (Transform)_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject._activeSelf) return false;
                return !_isAsset && !_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            // Only Awake is sent on activation. Unity also sends OnEnable here, and OnDisable on
            // deactivation, which this stub never sends.
            if (value) Engine.Activate(this);
        }

        internal void MarkDestroyed()
        {
            _destroyed = true;
            foreach (var c in _components) c._destroyed = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            // Only Awake is sent here. Unity also sends OnEnable to an enabled script on an active
            // object.
            if (activeInHierarchy) Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            foreach (var t in transform.Walk())
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var list = new List<T>();
            foreach (var t in transform.Walk())
                foreach (var c in t.gameObject._components) if (c is T tc) list.Add(tc);
            return list.ToArray();
        }

        /// <summary>Finds an active scene object by name or by slash path from a root.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (var root in Engine.Roots.ToList())
            {
                if (root.name != parts[0] || !root.activeInHierarchy) continue;
                Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            if (parts.Length == 1)
            {
                foreach (var root in Engine.Roots.ToList())
                    foreach (var t in root.transform.Walk())
                        if (t.name == name && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public T GetComponent<T>() where T : class { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : class { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return _gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it sends no OnEnable or OnDisable, unlike Unity's
        /// property. Frame still skips disabled scripts.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Transform old = _parent;
            if (old != null) old._children.Remove(this);
            else Engine.Roots.Remove(gameObject);
            _parent = newParent;
            if (newParent != null) newParent._children.Add(this);
            else if (!gameObject._isAsset && !gameObject._destroyed) Engine.Roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (old != null && old != newParent) Engine.ChildrenChanged(old);
            if (newParent != null && old != newParent)
            {
                Engine.ChildrenChanged(newParent);
                if (gameObject.activeInHierarchy) Engine.Activate(gameObject);
            }
        }

        public void SetSiblingIndex(int index)
        {
            var list = _parent != null ? _parent._children : null;
            // A root object keeps its place here. Unity reorders root objects within the scene as
            // well.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        /// <summary>Finds a child by name or relative slash path, active or not.</summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in cur._children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        internal IEnumerable<Transform> Walk()
        {
            yield return this;
            foreach (var c in _children.ToList())
                foreach (var t in c.Walk()) yield return t;
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1E-10f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        /// <summary>Turns about the object's own axes, the only space the game asks for.</summary>
        public void Rotate(float x, float y, float z, Space relativeTo)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }
    }

    /// <summary>The player loop of the stand-in: the scene's roots, script messages and the frame.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Advances one frame: Start for scripts not yet started, then Update on every
        /// enabled script of an active object, in the order they were added.</summary>
        public static void Frame()
        {
            Time.Advance();
            var scripts = new List<MonoBehaviour>();
            foreach (var root in Roots.ToList())
                foreach (var t in root.transform.Walk())
                    foreach (var c in t.gameObject._components.ToList())
                        if (c is MonoBehaviour mb) scripts.Add(mb);
            foreach (var mb in scripts)
            {
                if (!mb || !mb.enabled || !mb.gameObject.activeInHierarchy || mb._started) continue;
                mb._started = true;
                Send(mb, "Start");
            }
            // Only Start and Update are sent. Unity also runs FixedUpdate and LateUpdate each
            // frame.
            foreach (var mb in scripts)
            {
                if (!mb || !mb.enabled || !mb.gameObject.activeInHierarchy || !mb._started) continue;
                Send(mb, "Update");
            }
            Input.EndFrame();
        }

        /// <summary>Empties the scene and the frame counters, for a fresh start in tests.</summary>
        public static void Reset()
        {
            foreach (var root in Roots.ToList()) Object.DestroyImmediate(root);
            Roots.Clear();
            Time.Reset();
            Resources.ClearCache();
        }

        internal static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (Type t = c.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _messages[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Awake(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb._awoken) return;
            mb._awoken = true;
            Send(mb, "Awake");
        }

        /// <summary>Wakes every script of an object that has just become active in the scene.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var t in go.transform.Walk())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject._components.ToList()) Awake(c);
            }
        }

        internal static void ChildrenChanged(Transform t)
        {
            if (t.gameObject._isAsset || t._destroyed) return;
            foreach (var c in t.gameObject._components.ToList())
                if (c is MonoBehaviour mb && mb._awoken) Send(mb, "OnTransformChildrenChanged");
        }

        /// <summary>Copies a hierarchy and its components; references between objects of the copied
        /// hierarchy are pointed at their copies, as Unity's Instantiate does.</summary>
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copies = new List<Component>();
            GameObject root = CloneTree(source, parent, map, copies);
            foreach (var c in copies) Remap(c, map);
            return root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> copies)
        {
            var go = new GameObject(src.name);
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            if (parent != null) { Roots.Remove(go); t.SetParent(parent, false); }
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var copy = (Component)CloneFields(c);
                copy._gameObject = go;
                copy._destroyed = false;
                if (copy is MonoBehaviour mb) { mb._awoken = false; mb._started = false; }
                go._components.Add(copy);
                map[c] = copy;
                copies.Add(copy);
            }
            foreach (var child in st._children.ToList()) CloneTree(child.gameObject, t, map, copies);
            return go;
        }

        static object CloneFields(object src)
        {
            var copy = Activator.CreateInstance(src.GetType(), true);
            for (Type type = src.GetType(); type != null && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    if (v is ICloneable cl && !(v is string) && !(v is Delegate)) v = cl.Clone();
                    f.SetValue(copy, v);
                }
            if (copy is ICopiedComponent cc) cc.OnCopied();
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (v is Object[] arr)
                        for (int i = 0; i < arr.Length; i++)
                            if (arr[i] != null && map.TryGetValue(arr[i], out var m)) arr[i] = m;
                }
        }
    }

    /// <summary>A component whose copy must not share mutable state with its original.</summary>
    internal interface ICopiedComponent
    {
        void OnCopied();
    }
}
