// Stand-in of Unity's engine for this game's scripts: Resources (Assets/Resources files, placeholder prefabs) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(Application.dataPath, "Resources");

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var o)) return o;
            foreach (var ext in new[] { ".prefab", ".json", ".txt" })
            {
                var f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return cache[path] = ext == ".prefab" ? Prefab(f, path) : new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            var o = Load(path);
            if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) o = g.GetComponent(type);
            if (type.IsInstanceOfType(o)) return o;
            // A sprite, audio clip or font with no file still comes back as an empty placeholder
            // named after the path and cached per path and type, where Unity's Resources.Load
            // returns null for a missing asset.
            if (type != typeof(Sprite) && type != typeof(AudioClip) && type != typeof(Font)) return null;
            if (!cache.TryGetValue(path + "|" + type, out o))
            {
                o = cache[path + "|" + type] = (Object)Activator.CreateInstance(type, true);
                o.name = Path.GetFileName(path);
            }
            return o;
        }

        public static Object[] LoadAll(string path)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".prefab") || f.EndsWith(".json") || f.EndsWith(".txt"))
                .Select(f => Load(Path.ChangeExtension(f.Substring(Root.Length + 1), null)))
                .OrderBy(o => o.name, StringComparer.Ordinal).ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var l = World.Each(type, true).ToArray();
            var a = Array.CreateInstance(type, l.Length);
            Array.Copy(l, a, l.Length);
            return (Object[])a;
        }

        /// <summary>
        /// Prefabs here are plain text files of "key value" lines: "tag" sets the root tag,
        /// "component" adds a type to the root, and other keys set that component's field from
        /// parsed text or a child, prefab, root or instance reference; Unity loads serialized
        /// prefab assets instead.
        /// </summary>
        static GameObject Prefab(string file, string path)
        {
            var root = EngineHost.MakePrefab(new GameObject(Path.GetFileName(path)));
            Component last = null;
            foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                int sp = line.IndexOf(' ');
                string key = sp < 0 ? line : line.Substring(0, sp), val = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                if (key == "tag") { root.tag = val; continue; }
                if (key == "component") { last = root.AddComponent(FindType(val)); continue; }
                FieldInfo f = null;
                for (var t = last.GetType(); f == null && t != null; t = t.BaseType)
                    f = t.GetField(key, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) throw new Exception(file + ": no field " + key);
                var ft = f.FieldType;
                if (ft != typeof(string) && val.StartsWith("child "))
                {
                    var ch = World.NewChild(key, root.transform);
                    ch.AddComponent(FindType(val.Substring(6).Trim()));
                    f.SetValue(last, As(ch, ft));
                }
                else if (ft != typeof(string) && val.StartsWith("prefab ")) f.SetValue(last, As(Load(val.Substring(7).Trim()) as GameObject, ft));
                else if (ft != typeof(string) && val == "root") f.SetValue(last, As(root, ft));
                else if (ft != typeof(string) && val.StartsWith("instance "))
                {
                    var g = EngineHost.MakePrefab(Object.Instantiate(Load(val.Substring(9).Trim()) as GameObject));
                    g.transform.SetParent(root.transform, false);
                    f.SetValue(last, As(g, ft));
                }
                else f.SetValue(last, ft.IsEnum ? Enum.Parse(ft, val) : Convert.ChangeType(val, ft, CultureInfo.InvariantCulture));
            }
            foreach (var c in root.GetComponentsInChildren<Component>(true))
                if (c.GetType().Assembly != typeof(Object).Assembly) EngineHost.FillBlanks(c);
            return root;
        }

        static object As(GameObject g, Type t) => g == null ? null : t == typeof(GameObject) ? g : (object)g.GetComponent(t);

        static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new Exception("no type " + name);
    }
}
