// Stand-in of Unity's engine for this game's scripts: the frame loop and the host API that plays the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // What the scripts threw inside messages, coroutines and invokes (printed and carried on, as in Unity).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Reset(string persistentDataPath)
        {
            foreach (var g in World.scene.Concat(World.prefabs))
            {
                g.destroyed = true;
                g.comps.ForEach(c => c.destroyed = true);
            }
            World.scene.Clear(); World.prefabs.Clear(); World.routines.Clear(); World.invokes.Clear(); World.destroys.Clear();
            Resources.cache.Clear(); Exceptions.Clear();
            SceneManager.Reset(); Time.Reset(); Input.Reset();
            Application.SetPersistentDataPath(persistentDataPath);
            PlayerPrefs.Reset();
        }

        public static void Step(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            for (int n = 1; n > 0;)
            {
                n = 0;
                foreach (var m in World.Behaviours())
                    if (!m.started && m.enabled)
                    {
                        m.started = true; n++;
                        if (World.Send(m, "Start") is IEnumerator e) m.StartCoroutine(e);
                    }
            }
            for (Time.acc += Time.deltaTime; Time.acc >= Time.fixedDeltaTime; Time.acc -= Time.fixedDeltaTime) World.Call("FixedUpdate");
            World.Call("Update");
            foreach (var c in World.routines.ToArray())
                if (c.done) continue;
                else if (c.owner.destroyed || !c.owner.go.Live) c.done = true;
                else if (World.Ready(c)) World.Run(c);
            World.routines.RemoveAll(c => c.done);
            var due = World.invokes.FindAll(i => i.Item3 <= Time.time);
            World.invokes.RemoveAll(due.Contains);
            foreach (var i in due) if (i.Item1) World.Send(i.Item1, i.Item2);
            World.Call("LateUpdate");
            for (List<Tuple<Object, float>> d; (d = World.destroys.FindAll(p => p.Item2 <= Time.time)).Count > 0;)
            {
                World.destroys.RemoveAll(d.Contains);
                d.ForEach(p => World.Kill(p.Item1));
            }
            if (SceneManager.pending != null)
            {
                foreach (var g in World.scene.ToArray())
                    if (!g.destroyed && g.transform.par == null && !g.keep) World.Kill(g);
                SceneManager.active = SceneManager.pending;
                SceneManager.pending = null;
                SceneManager.Loaded();
            }
            World.scene.RemoveAll(g => g.destroyed);
            Input.EndFrame();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (int i = (int)Math.Ceiling(seconds / dt - 1e-4); i > 0; i--) Step(dt);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds = 10f)
        {
            for (float t = 0; !done(); t += 1f / 60f)
            {
                if (t >= maxSeconds) return false;
                Step();
            }
            return true;
        }

        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.par?.kids.Remove(go.transform);
            go.transform.par = null;
            foreach (var g in go.Tree(true))
                if (!g.prefab) { g.prefab = true; World.scene.Remove(g); World.prefabs.Add(g); }
            return go;
        }

        public static void FillBlanks(Component c)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized) continue;
                    Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : null;
                    var v = f.GetValue(c);
                    // Unity leaves an unassigned reference field null. Here, each public or
                    // SerializeField field of a concrete engine type that is empty gets a new
                    // blank object: a child GameObject for GameObject and component types. An
                    // empty engine-type array gets one blank element.
                    if (Engine(ft) && !(v as Object)) f.SetValue(c, Blank(ft, c, f.Name));
                    else if (et != null && Engine(et) && (v == null || ((Array)v).Length == 0))
                    {
                        var a = Array.CreateInstance(et, 1);
                        a.SetValue(Blank(et, c, f.Name), 0);
                        f.SetValue(c, a);
                    }
                    else if (v == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(ft));
                    else if (v == null && ft == typeof(string)) f.SetValue(c, ""); // as the scene serializer leaves it
                }
        }

        static bool Engine(Type t) => typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract
            && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);

        static object Blank(Type t, Component owner, string name)
        {
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
            {
                var o = (Object)Activator.CreateInstance(t, true);
                o.name = name;
                return o;
            }
            var g = World.NewChild(name, owner.transform);
            return t == typeof(GameObject) ? g : (object)g.AddComponent(t);
        }
    }

    static class World
    {
        internal static List<GameObject> scene = new List<GameObject>(), prefabs = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        internal static List<Tuple<Object, float>> destroys = new List<Tuple<Object, float>>();
        static Dictionary<(string, int), Dictionary<Type, MethodInfo>> methods = new Dictionary<(string, int), Dictionary<Type, MethodInfo>>();

        static Dictionary<Type, MethodInfo> Table(string name, int argc)
        {
            if (!methods.TryGetValue((name, argc), out var d)) methods[(name, argc)] = d = new Dictionary<Type, MethodInfo>();
            return d;
        }

        static MethodInfo Find(Dictionary<Type, MethodInfo> d, Type t, string name, int argc)
        {
            if (d.TryGetValue(t, out var m)) return m;
            for (var b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                m = b.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return d[t] = m;
        }
        internal static MethodInfo Find(Type t, string name, int argc) => Find(Table(name, argc), t, name, argc);

        internal static object Send(MonoBehaviour mb, string name, params object[] args) => Invoke(mb, Find(mb.GetType(), name, args.Length), args);
        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m?.Invoke(mb, args); }
            catch (TargetInvocationException e) { EngineHost.Exceptions.Add(e.InnerException); Debug.LogError(e.InnerException); return null; }
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var g in scene.ToArray())
                if (g.comps.Count > 1 && g.Live)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour m && !m.destroyed && g.Live) yield return m;
        }

        internal static void Call(string name)
        {
            var d = Table(name, 0);
            foreach (var m in Behaviours())
                if (m.started && m.enabled && Find(d, m.GetType(), name, 0) is MethodInfo mi) Invoke(m, mi, null);
        }

        internal static void Wake(MonoBehaviour m)
        {
            m.awoken = true;
            Send(m, "Awake");
            if (m.enabled && !m.destroyed && m.go.Live) Send(m, "OnEnable");
        }

        internal static void Activate(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray())
                if (!(c is MonoBehaviour m) || m.destroyed) continue;
                else if (on && !m.awoken) Wake(m);
                else if (on) { if (m.enabled) Send(m, "OnEnable"); }
                else { if (m.awoken && m.enabled) Send(m, "OnDisable"); m.StopAllCoroutines(); }
            foreach (var k in g.transform.kids.ToArray()) if (k.gameObject.selfActive) Activate(k.gameObject, on);
        }

        internal static void Kill(Object o)
        {
            // Unity logs an error when asked to destroy a Transform, but here the call does
            // nothing.
            if (!o || o is Transform) return;
            if (o is GameObject g)
            {
                if (g.Live) Activate(g, false);
                Bury(g);
                g.transform.par?.kids.Remove(g.transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    if (m.awoken && m.enabled && m.go.Live) Send(m, "OnDisable");
                    m.StopAllCoroutines();
                    if (m.awoken) Send(m, "OnDestroy");
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Bury(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (c is MonoBehaviour m && m.awoken) Send(m, "OnDestroy");
                c.destroyed = true;
            }
            foreach (var k in g.transform.kids.ToArray()) Bury(k.gameObject);
            g.destroyed = true;
        }

        internal static IEnumerable<Object> Each(Type t, bool all)
        {
            foreach (var g in all ? scene.Concat(prefabs) : scene)
                if (!g.destroyed && (all || g.activeInHierarchy))
                {
                    if (t.IsInstanceOfType(g)) yield return g;
                    foreach (var c in g.comps) if (t.IsInstanceOfType(c)) yield return c;
                }
        }

        internal static GameObject NewChild(string name, Transform parent)
        {
            var g = new GameObject(name);
            if (parent.gameObject.prefab) EngineHost.MakePrefab(g);
            g.transform.SetParent(parent, false);
            return g;
        }

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator it, string method)
        {
            if (!mb.go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, it = it, method = method };
            routines.Add(c);
            Run(c);
            return c;
        }

        internal static void Run(Coroutine c)
        {
            try
            {
                if (!c.it.MoveNext())
                {
                    c.done = true;
                    foreach (var p in routines.ToArray()) if (p.wait == c && !p.done) Run(p);
                    return;
                }
            }
            catch (Exception e) { EngineHost.Exceptions.Add(e); Debug.LogError(e); c.done = true; return; }
            var y = c.wait = c.it.Current;
            c.frame = Time.frameCount;
            if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
            else if (y is IEnumerator e) c.wait = c.child = StartRoutine(c.owner, e, null);
        }

        internal static bool Ready(Coroutine c) => Time.frameCount > c.frame && (c.wait is WaitForSeconds ? Time.time >= c.until
            : c.wait is Coroutine k ? k.done : !(c.wait is CustomYieldInstruction y && y.keepWaiting));
    }
}
