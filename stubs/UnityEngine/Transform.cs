// Stand-in for the Unity engine (UnityEngine): Transform (position, scale, rotation, parent and children).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // World position = parent's world position + parent's world scale * local position
    // (rotation is kept but does not turn positions).
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _scale = Vector3.one;
        Quaternion _rotation = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get { return _scale; } set { _scale = value; } }
        public Quaternion localRotation { get { return _rotation; } set { _rotation = value; } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set { localPosition = _parent == null ? value : Div(value - _parent.position, _parent.lossyScale); }
        }

        public Vector3 lossyScale { get { return _parent == null ? _scale : Vector3.Scale(_parent.lossyScale, _scale); } }

        public Quaternion rotation
        {
            get { return _parent == null ? _rotation : _parent.rotation * _rotation; }
            set { _rotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }

        // The world position, scale and rotation stay as they were.
        public void SetParent(Transform p)
        {
            if (ReferenceEquals(p, _parent)) return;
            for (Transform t = p; t != null; t = t._parent)
                if (ReferenceEquals(t, this)) throw new UnityException("Cannot make a transform a child of itself");
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = _go.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
            position = wp;
            _scale = p == null ? ws : Div(ws, p.lossyScale);
            rotation = wr;
            if (was != _go.activeInHierarchy) Engine.Sync(_go);
        }

        // Direct children by name (inactive ones too); "a/b" goes down a path.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform f = null;
                foreach (Transform c in t._children) if (c.name == part) { f = c; break; }
                if (f == null) return null;
                t = f;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }
}
