// Stand-in for the Unity engine (UnityEngine): GameObject (activation, components, messages, Find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _comps = new List<Component>();
        internal bool _activeSelf = true, _kept, _dying;
        readonly Transform _transform;

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            Engine._objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !_dying && !_destroyed && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// On a destroyed object this stub returns silently, whereas Unity throws a
        /// MissingReferenceException when a destroyed GameObject is used.
        /// </summary>
        public void SetActive(bool value)
        {
            if (_destroyed || _activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.Sync(this);
        }

        internal void Attach(Component c)
        {
            c._go = this;
            _comps.Add(c);
            if (c is MonoBehaviour) Engine._behaviours.Add((MonoBehaviour)c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return _transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in r.types)
                    if (GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.SyncComp(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _comps) if (!c._destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _comps) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        // Includes this object; inactive objects (and what lies under them) only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }

        static void Collect<T>(GameObject g, bool inactive, List<T> l)
        {
            if (g._destroyed || (!inactive && !g.activeInHierarchy)) return;
            foreach (Component c in g._comps) if (!c._destroyed && c is T) l.Add((T)(object)c);
            foreach (Transform t in g._transform._children) Collect(t.gameObject, inactive, l);
        }

        public void SendMessage(string methodName) { Send(methodName, false, null); }
        public void SendMessage(string methodName, object value) { Send(methodName, true, value); }

        // Calls the named method (any access level) on every script of an active object.
        void Send(string methodName, bool hasArg, object value)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            foreach (Component c in _comps.ToArray())
            {
                if (!(c is MonoBehaviour) || c._destroyed) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, hasArg ? 1 : 0);
                if (m == null) continue;
                found = true;
                Engine.Invoke(c, m, value);
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }
    }
}
