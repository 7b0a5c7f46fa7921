// Stand-in for UnityEngine.Object: identity, Unity null semantics, Destroy and Instantiate (engine not available).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_next_id;
        int m_instance_id = Interlocked.Increment(ref s_next_id);
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_instance_id; }
        public override int GetHashCode() { return m_instance_id; }
        public override bool Equals(object other) { return other == null ? IsNull(this) : other is Object o && this == o; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
        internal static void RemoveRef<T>(List<T> list, T item) where T : Object
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, while Unity refuses to destroy an asset
        /// unless it is passed as true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { PlayerLoop.DestroyNow(obj); }

        /// <summary>
        /// This stub marks the root of a child's hierarchy, while Unity accepts only root objects
        /// or their components and logs a warning for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dont_destroy = true;
        }

        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.s_objects.ToArray())
            {
                if (go.m_destroyed || go.IsAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            Object[] arr = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(arr);
            return arr;
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // Deep copy of a GameObject tree: new objects, component fields copied, references inside the tree remapped.
        static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.m_instance_id = Interlocked.Increment(ref s_next_id);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, map);
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map);
            root.name = src.name + "(Clone)";
            Transform t = root.transform, st = src.transform;
            if (parent == null || worldStays)
            {
                t.m_local_pos = st.position;
                t.m_local_rot = st.rotation;
            }
            if (parent != null) t.SetParent(parent, worldStays);
            if (setPose)
            {
                t.position = pos;
                t.rotation = rot;
            }
            root.m_asset = false;
            PlayerLoop.RefreshTree(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = GameObject.NewAsset(src.name);
            dst.m_active_self = src.m_active_self;
            dst.layer = src.layer;
            dst.tag = src.tag;
            Transform st = src.transform, dt = dst.transform;
            dt.m_local_pos = st.m_local_pos;
            dt.m_local_rot = st.m_local_rot;
            dt.m_local_scale = st.m_local_scale;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component nc = dst.AddComponent(c.GetType());
                if (c is Behaviour) ((Behaviour)nc).m_enabled = ((Behaviour)c).m_enabled;
                map[c] = nc;
            }
            foreach (Transform child in st.m_children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.m_asset = false;
                cc.transform.m_parent = dt;
                dt.m_children.Add(cc.transform);
            }
            return dst;
        }

        static readonly object s_keep = new object();
        static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();
        static readonly HashSet<Type> s_engine_bases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(object) };

        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && !s_engine_bases.Contains(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
                s_fields[type] = list;
            }
            return list;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(type))
            {
                object v = CopyValue(f.GetValue(from), map);
                if (v != s_keep) f.SetValue(to, v);
            }
        }

        // Values Unity would serialize are copied (lists/arrays/serializable classes deep); others keep the fresh instance's value.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object done;
            if (v is Object) return map.TryGetValue(v, out done) ? done : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate || v is IEnumerator || v is YieldInstruction) return s_keep;
            if (map.TryGetValue(v, out done)) return done;
            if (v is Array)
            {
                Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = r;
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map);
                    r.SetValue(e == s_keep ? null : e, i);
                }
                return r;
            }
            if (v is IList && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IList r = (IList)Activator.CreateInstance(t);
                map[v] = r;
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map);
                    r.Add(c == s_keep ? null : c);
                }
                return r;
            }
            if (v is IEnumerable || !t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(Object).Assembly || t.Assembly == typeof(object).Assembly) return s_keep;
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            // Inside a serializable class, every instance field is copied here, including readonly
            // and NonSerialized ones, which Unity's serialization would skip.
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object fv = CopyValue(f.GetValue(v), map);
                    f.SetValue(copy, fv == s_keep ? null : fv);
                }
            return copy;
        }
    }
}
