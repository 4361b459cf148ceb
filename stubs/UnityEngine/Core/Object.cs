// Stand-in of Unity's engine for this game's scripts: Object (null semantics, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string nm;
        internal bool destroyed;

        public virtual string name { get => nm; set => nm = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, true, position, rotation);

        public static void Destroy(Object obj, float t = 0f) { if (obj) World.destroys.Add(Tuple.Create(obj, Time.time + t)); }
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the whole root tree to be kept even when the target is a child, whereas Unity
            // applies DontDestroyOnLoad only to root objects and warns for others.
            if (g) g.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => World.Each(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => World.Each(typeof(T), false).Cast<T>().ToArray();

        static Object Clone(Object orig, bool place, Vector3 pos, Quaternion rot)
        {
            var root = orig as GameObject ?? (orig as Component)?.gameObject;
            var map = new Dictionary<object, object>(new RefEq());
            if (root == null)
            {
                var o = (Object)orig.MemberwiseClone();
                o.id = ++nextId;
                return o;
            }
            var copy = CloneTree(root, map);
            foreach (var p in map.ToArray())
                if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, c.GetType(), typeof(Component), map);
            copy.name = root.name + "(Clone)";
            if (place) { copy.transform.position = pos; copy.transform.rotation = rot; }
            if (copy.activeInHierarchy) World.Activate(copy, true);
            return (Object)map[orig];
        }

        static GameObject CloneTree(GameObject g, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name) { tag = g.tag, layer = g.layer, selfActive = g.selfActive };
            if (g.transform is RectTransform) n.AddComponent<RectTransform>();
            Transform a = g.transform, b = n.transform;
            b.lp = a.lp; b.lr = a.lr; b.ls = a.ls;
            if (a is RectTransform) CopyFields(a, b, a.GetType(), typeof(Transform), map);
            map[g] = n; map[a] = b;
            foreach (var c in g.comps.Skip(1))
            {
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(k);
                map[c] = k;
            }
            foreach (var kid in a.kids.ToArray())
            {
                var kc = CloneTree(kid.gameObject, map).transform;
                kc.par = b; b.kids.Add(kc);
            }
            return n;
        }

        /// <summary>
        /// Copies every instance field, private and unserialized ones too, and leaves types from
        /// the core library other than List, such as a Dictionary, shared with the original;
        /// Unity's Instantiate copies only serialized fields.
        /// </summary>
        static void CopyFields(object src, object dst, Type t, Type stop, Dictionary<object, object> map)
        {
            for (; t != null && t != stop; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            var t = v.GetType();
            if (v is Object || t.IsValueType || v is string || v is Delegate || v is Type) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank > 1 || t.GetElementType().IsValueType) return map[v] = a.Clone();
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            if (!t.IsSerializable || t.Assembly == typeof(object).Assembly) return v;
            var o = FormatterServices.GetUninitializedObject(t);
            map[v] = o;
            CopyFields(v, o, t, null, map);
            return o;
        }

        class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
