// Stand-in for UnityEngine.GameObject: components, activation, Find and messages (engine not available).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active_self = true, m_asset, m_dying, m_dont_destroy;
        Transform m_transform;

        /// <summary>
        /// A plain field with no range check in this stub, unlike Unity, whose layer setter accepts
        /// only 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here, while Unity's tag setter throws for a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        public GameObject(string name)
        {
            this.name = name;
            Component.s_new_owner = this;
            m_transform = new Transform();
            Component.s_new_owner = null;
            m_transform.m_go = this;
            m_components.Add(m_transform);
            s_objects.Add(this);
        }

        // A template that is not part of the scene: no lifecycle, not found, not updated; Instantiate gives a live copy.
        internal static GameObject NewAsset(string name)
        {
            GameObject go = new GameObject(name);
            go.m_asset = true;
            return go;
        }

        internal bool IsAsset { get { return m_transform.root.gameObject.m_asset; } }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active_self; } }
        public bool activeInHierarchy
        {
            get { return m_active_self && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (m_active_self == value) return;
            m_active_self = value;
            PlayerLoop.RefreshTree(this);
        }

        public static GameObject Find(string name)
        {
            List<string> parts = new List<string>(name.Split('/'));
            bool rooted = parts[0].Length == 0;
            parts.RemoveAll(p => p.Length == 0);
            if (parts.Count == 0) return null;
            foreach (GameObject go in s_objects)
            {
                if (go.m_destroyed || go.name != parts[parts.Count - 1] || !go.activeInHierarchy || go.IsAsset) continue;
                Transform t = go.m_transform;
                int i = parts.Count - 2;
                for (; i >= 0 && t.m_parent != null && t.m_parent.gameObject.name == parts[i]; i--) t = t.m_parent;
                if (i < 0 && (!rooted || t.m_parent == null)) return go;
            }
            return null;
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_type != null && GetComponent(r.m_type) == null) AddComponent(r.m_type);
            Component c;
            Component.s_new_owner = this;
            try { c = (Component)Activator.CreateInstance(componentType, true); }
            finally { Component.s_new_owner = null; }
            c.m_go = this;
            m_components.Add(c);
            PlayerLoop.Refresh(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return Typed<T>(Collect(typeof(T), 0, true, false)); }
        public Component[] GetComponents(Type type) { return Collect(type, 0, true, false).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return First(Collect(type, 1, includeInactive, true)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Typed<T>(Collect(typeof(T), 1, includeInactive, false)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, 1, includeInactive, false).ToArray(); }
        public T GetComponentInParent<T>() { return (T)(object)First(Collect(typeof(T), -1, false, true)); }
        public Component GetComponentInParent(Type type) { return First(Collect(type, -1, false, true)); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Typed<T>(Collect(typeof(T), -1, includeInactive, false)); }

        static Component First(List<Component> list) { return list.Count > 0 ? list[0] : null; }
        static T[] Typed<T>(List<Component> list)
        {
            T[] arr = new T[list.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)(object)list[i];
            return arr;
        }

        // dir 0: this object; 1: this and descendants (depth first); -1: this and ancestors.
        List<Component> Collect(Type type, int dir, bool includeInactive, bool firstOnly)
        {
            List<Component> list = new List<Component>();
            if (dir < 0)
            {
                for (Transform t = m_transform; t != null && !(firstOnly && list.Count > 0); t = t.m_parent)
                    if (includeInactive || t.gameObject.activeInHierarchy) t.gameObject.CollectOwn(type, list, firstOnly);
            }
            else if (dir == 0 || includeInactive || activeInHierarchy) CollectDown(type, dir > 0, includeInactive, firstOnly, list);
            return list;
        }
        void CollectDown(Type type, bool deep, bool includeInactive, bool firstOnly, List<Component> list)
        {
            CollectOwn(type, list, firstOnly);
            if (!deep) return;
            foreach (Transform child in m_transform.m_children)
            {
                if (firstOnly && list.Count > 0) return;
                if (includeInactive || child.gameObject.m_active_self) child.gameObject.CollectDown(type, true, includeInactive, firstOnly, list);
            }
        }
        void CollectOwn(Type type, List<Component> list, bool firstOnly)
        {
            foreach (Component c in m_components)
            {
                if (firstOnly && list.Count > 0) return;
                if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool got = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) got |= t.gameObject.Deliver(methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Broadcast(string methodName, object value)
        {
            bool got = Deliver(methodName, value);
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.gameObject.activeInHierarchy) got |= child.gameObject.Broadcast(methodName, value);
            return got;
        }

        // Calls methodName (private too, most-derived first) on every component; an IEnumerator result runs as a coroutine.
        bool Deliver(string methodName, object value)
        {
            bool got = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                MethodInfo m = PlayerLoop.FindMethod(c.GetType(), methodName, value != null);
                if (m == null) continue;
                got = true;
                object r = PlayerLoop.Call(c, m, value);
                if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
            }
            return got;
        }
    }
}
