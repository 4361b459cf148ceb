// Stand-in of Unity's engine for this game's scripts: Transform and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        internal Transform() { }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        Vector3 WorldScale => par == null ? ls : Mul(par.WorldScale, ls);

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => par == null ? lp : par.position + par.rotation * Mul(par.WorldScale, lp);
            set => lp = par == null ? value : Div(Quaternion.Inverse(par.rotation) * (value - par.position), par.WorldScale);
        }
        public Quaternion rotation
        {
            get => par == null ? lr : par.rotation * lr;
            set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }

        public Transform root => par == null ? this : par.root;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var g = gameObject;
            bool was = g.activeInHierarchy;
            Vector3 pos = position, sc = WorldScale;
            var rot = rotation;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                ls = p == null ? sc : Div(sc, p.WorldScale);
                position = pos;
                rotation = rot;
            }
            if (!g.prefab && was != g.activeInHierarchy) World.Activate(g, !was);
        }
    }

    /// <summary>
    /// Adds nothing to Transform in this stub, while Unity's RectTransform also carries anchors,
    /// pivot and size.
    /// </summary>
    public class RectTransform : Transform { }
}
