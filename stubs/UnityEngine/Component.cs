// Stand-in for the Unity engine (UnityEngine): Component and Behaviour (the parts attached to a GameObject).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go == null ? null : _go.transform; } }
        public override string name { get { return _go.name; } set { _go.name = value; } }

        // Every drawn object here has a renderer; one is added when first asked for.
        public Renderer renderer { get { return GetComponent<Renderer>() ?? _go.AddComponent<Renderer>(); } }

        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { _go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { if (_enabled != value) { _enabled = value; Engine.SyncComp(this); } }
        }

        public bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
    }
}
