// Stand-in for the Unity engine (UnityEngine): Object, the base of engine objects (name, null semantics, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object compares equal to null and is false, as in the engine.
        static bool Dead(Object o) { return (object)o == null || o._destroyed; }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o == null ? _destroyed : o is Object && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Clone(original); }

        // Destruction is immediate: callbacks run, the object compares equal to null at once.
        public static void Destroy(Object obj) { Engine.DestroyObject(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (g != null) g.transform.root.gameObject._kept = true;
        }

        // Deep copy of the object's tree; references into the tree point at the copy.
        static Object Clone(Object original)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null)
            {
                // A non-component object gets a shallow member copy here, so its arrays and lists
                // stay shared with the original; Unity copies serialized fields, giving the clone
                // its own arrays and lists.
                Object o = (Object)original.MemberwiseClone();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, null, map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            foreach (KeyValuePair<object, object> kv in map)
                if (kv.Key is Component && !(kv.Key is Transform))
                    foreach (FieldInfo f in Fields(kv.Key.GetType())) f.SetValue(kv.Value, Remap(f.GetValue(kv.Key), map));
            Engine.Sync(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name);
            g._activeSelf = src._activeSelf;
            Transform st = src.transform, t = g.transform;
            map[src] = g;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            foreach (Component c in src._comps)
            {
                if (c is Transform || c._destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour) ((Behaviour)d)._enabled = ((Behaviour)c)._enabled;
                g.Attach(d);
                map[c] = d;
            }
            foreach (Transform ch in st._children) CloneTree(ch.gameObject, t, map);
            return g;
        }

        static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();

        // The component's own fields (public and private); delegates are not copied.
        static List<FieldInfo> Fields(Type t)
        {
            List<FieldInfo> l;
            if (_fields.TryGetValue(t, out l)) return l;
            l = new List<FieldInfo>();
            // Unity's Instantiate carries over only serialized fields; this stub copies every
            // non-delegate field declared between the component's type and MonoBehaviour, private
            // non-serialized ones included.
            for (Type ty = t; ty != typeof(MonoBehaviour) && ty != typeof(Behaviour) && ty != typeof(Component); ty = ty.BaseType)
                foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) l.Add(f);
            return _fields[t] = l;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            object m;
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            var a = v as Array;
            if (a != null)
            {
                a = (Array)a.Clone();
                if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(Remap(e, map));
                return l;
            }
            return v;
        }
    }
}
