// Stand-in for the Unity engine (UnityEngine): Component and Behaviour (the parts attached to a GameObject).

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
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
        }
    }
}
