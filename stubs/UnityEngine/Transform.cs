// Stand-in for the Unity engine (Transform, RectTransform): the object hierarchy and plain positions.
// Nothing is drawn; a world position is the parent's plus the local one.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Position adds up only the parents' local offsets. Unity also applies each parent's rotation
    /// and scale, which this stub ignores.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        internal Transform(GameObject go) { gameObject = go; }

        public override Transform transform { get { return this; } }
        public Vector3 localPosition { get; set; }
                public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            else Engine.Unroot(gameObject);
            _parent = p;
            if (p != null) { p.children.Add(this); gameObject.scene = p.gameObject.scene; }
            else Engine.Root(gameObject);
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(gameObject, was);
        }

        internal void SetParentSilently(Transform p)
        {
            Engine.Unroot(gameObject);
            _parent = p;
            p.children.Add(this);
            gameObject.scene = p.gameObject.scene;
        }

        public Transform GetChild(int index) { return children[index]; }
                public void SetAsLastSibling()
        {
            var list = Siblings();
            list.Remove(this);
            list.Add(this);
        }

        private List<Transform> Siblings() { return _parent != null ? _parent.children : Engine.RootList(gameObject); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// This only subtracts the world position. Unity's InverseTransformPoint also undoes
        /// rotation and scale.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 p) { return p - position; }
        public void Rotate(Vector3 euler) { rotation = Quaternion.Euler(rotation.eulerAngles + euler); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var d in c.SelfAndDescendants(includeInactive)) yield return d;
        }

        public new T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        }

        public new T GetComponentInParent<T>()
        {
            for (var t = this; t != null; t = t._parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform(GameObject go) : base(go) { }
        /// <summary>
        /// This reads and writes localPosition directly, keeping only x and y. Unity measures
        /// anchoredPosition from the anchor reference point instead.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = value; } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This uses sizeDelta and pivot alone. In Unity, when anchorMin and anchorMax differ, the
        /// size also grows with the parent's size times the anchor spread.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }
}
