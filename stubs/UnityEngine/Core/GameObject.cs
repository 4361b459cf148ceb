// Stand-in of Unity's engine for this game's scripts: GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool selfActive = true, prefab, keep;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(transform = new Transform());
            World.scene.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.par == null || transform.par.gameObject.activeInHierarchy);
        internal bool Live => !destroyed && !prefab && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (!prefab && was != activeInHierarchy) World.Activate(this, value);
        }

        public bool CompareTag(string t) => tag == t;
        public static GameObject Find(string name) => World.scene.FirstOrDefault(g => g.Live && g.name == name);
        /// <summary>
        /// A tag that is not defined just matches no object and gives null here, unlike Unity,
        /// which throws for an undefined tag; only active, non-destroyed objects count, as in
        /// Unity.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => World.scene.FirstOrDefault(g => g.Live && g.tag == tag);

        internal void Attach(Component c) { c.go = this; comps.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI") ToRect();
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Live && c is MonoBehaviour m) World.Wake(m);
            return c;
        }

        void ToRect()
        {
            var o = transform;
            if (o is RectTransform) return;
            var r = new RectTransform { lp = o.lp, lr = o.lr, ls = o.ls, par = o.par, kids = o.kids };
            if (o.par != null) o.par.kids[o.par.kids.IndexOf(o)] = r;
            foreach (var k in r.kids) k.par = r;
            r.go = this;
            comps[0] = transform = r;
            o.destroyed = true;
        }

        internal IEnumerable<GameObject> Tree(bool inactive)
        {
            if (!inactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var k in transform.kids.ToArray())
                foreach (var g in k.gameObject.Tree(inactive)) yield return g;
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();
    }
}
