// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Resources and its .prefab text loader, PlayerPrefs, Application, SceneManager.
//
// Prefab text format (Resources/<path>.prefab), one object a line:  [!]path [: Comp1 Comp2 ...] [key=value ...]
// - The first line is the root (its path is its name); later paths are relative to the root ("a/b/c"; missing parents are
//   made; a leading root name is allowed; "." is the root; a repeated path adds to the same object). "!" = inactive.
//   "#" starts a comment line.
// - Tokens split on spaces, except inside "quotes", [brackets] or (parens).
// - Components by type name (simple or full name; the game's own type wins over a UnityEngine one of the same name).
//   "RectTransform" swaps the object's Transform for a RectTransform; children of a RectTransform get one too.
// - Keys: pos=(x,y,z) local position, scale=(x,y,z), rot=(x,y,z) local euler angles, tag=Name, layer=Name or number.
//   Any other key is a field or property (any access, inherited too) of the first listed component having it (then the
//   object's other components, then its Transform), or of the named one with Comp.key=value. Deeper members: key.sub=value, list[2].sub=value (lists/arrays grow).
// - Values follow the member type: numbers, "strings" (quotes optional), true/false, enum names (A|B for flags),
//   (x,y) (x,y,z) (r,g,b[,a]) for Unity structs (fields in order), [a,b,c] for arrays and List<>, [t0,v0,t1,v1] for an
//   AnimationCurve, null. GameObject/Component/Transform members: a path in this prefab ("." = root), giving that
//   object or its component of the member's type, else a Resources path of a prefab asset (e.g. Prefab/Character/Player).
//   Other asset types (Sprite, Font, TextAsset, ...): Resources.Load of that name (missing art = blank placeholder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static void Reset() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Prefabs load as inactive templates outside the scene; Instantiate makes live copies.
        internal static Object Load(string path, Type type)
        {
            string file = Path.Combine(Engine.resourcesPath, path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = Load(path, typeof(GameObject)) as GameObject;
                return g?.comps.FirstOrDefault(type.IsInstanceOfType);
            }
            // An untyped load finds only prefabs and text files here, while Unity would return any
            // asset at that path, such as a Sprite.
            if (type == typeof(Object))
            {
                if (File.Exists(file + ".prefab")) type = typeof(GameObject);
                else if (TextFile(file) != null) type = typeof(TextAsset);
                else return null;
            }
            string key = type.FullName + "|" + path;
            if (cache.TryGetValue(key, out Object found)) return found;
            Object result;
            if (type == typeof(GameObject))
            {
                if (!File.Exists(file + ".prefab")) return null;
                result = new PrefabReader(path, key).Read(File.ReadAllText(file + ".prefab"));
            }
            else if (type == typeof(TextAsset))
            {
                string text = TextFile(file);
                if (text == null) return null;
                result = new TextAsset { content = File.ReadAllText(text) };
            }
            else
            {
                // For other asset types nothing on disk is checked, and a blank object is made for
                // any path, unless the type is abstract. Unity returns null for an asset that does
                // not exist.
                if (type.IsAbstract) return null;
                result = (Object)Activator.CreateInstance(type, true);
            }
            result.name = Path.GetFileName(path);
            cache[key] = result;
            return result;
        }

        internal static void Remember(string key, Object o) { cache[key] = o; }

        static string TextFile(string file)
        {
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Where(f => !f.EndsWith(".prefab") && !f.EndsWith(".meta"))
                .OrderBy(f => f.EndsWith(".json") ? 0 : f.EndsWith(".txt") ? 1 : 2).FirstOrDefault();
        }

        internal static Type ComponentType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            for (int pass = 0; pass < 2 && t == null; pass++)
            {
                if (pass == 1)
                {
                    try
                    {
                        Assembly.Load("Game");
                    }
                    catch (Exception)
                    {
                    }
                }
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                    .Where(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract)
                    .OrderBy(x => x.Namespace != null && x.Namespace.StartsWith("UnityEngine") ? 1 : 0).FirstOrDefault();
            }
            if (t != null) types[name] = t;
            return t;
        }

        static Type[] Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null).ToArray();
            }
        }
    }

    class PrefabReader
    {
        readonly string asset;
        readonly string key;
        GameObject root;

        internal PrefabReader(string asset, string key)
        {
            this.asset = asset;
            this.key = key;
        }

        Exception Error(string what) { return new FormatException("Resources/" + asset + ".prefab: " + what); }

        internal GameObject Read(string text)
        {
            List<KeyValuePair<GameObject, List<string>>> settings = new List<KeyValuePair<GameObject, List<string>>>();
            List<List<Component>> lists = new List<List<Component>>();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                List<string> tokens = Split(line, ' ');
                string path = tokens[0];
                int i = 1;
                bool inactive = path.StartsWith("!");
                if (inactive) path = path.Substring(1);
                if (path.EndsWith(":")) path = path.Substring(0, path.Length - 1);
                else if (i < tokens.Count && tokens[i] == ":") i++;
                List<string> names = new List<string>();
                while (i < tokens.Count && !tokens[i].Contains("=")) names.Add(tokens[i++]);
                path = Unquote(path);
                GameObject go;
                if (root is null)
                {
                    go = root = new GameObject(path, false, names.Contains("RectTransform"));
                    Resources.Remember(key, root);
                }
                else
                {
                    go = Obtain(path);
                }
                if (inactive) go.self = false;
                List<Component> comps = new List<Component>();
                foreach (string n in names)
                {
                    Type t = n == "Transform" ? typeof(Transform) : Resources.ComponentType(n);
                    if (t == null) throw Error("no component type " + n);
                    comps.Add(go.AddComponent(t));
                }
                comps.Add(go.tf);
                lists.Add(comps);
                settings.Add(new KeyValuePair<GameObject, List<string>>(go, tokens.Skip(i).ToList()));
            }
            if (root is null) throw Error("empty");
            for (int n = 0; n < settings.Count; n++)
            {
                foreach (string kv in settings[n].Value)
                {
                    int eq = kv.IndexOf('=');
                    if (eq < 0) throw Error("expected key=value: " + kv);
                    Apply(settings[n].Key, lists[n], kv.Substring(0, eq), kv.Substring(eq + 1));
                }
            }
            return root;
        }

        GameObject Find(string path)
        {
            if (path == "." || path == "") return root;
            Transform t = root.tf.Find(path);
            if (t is null && path.StartsWith(root.name + "/")) t = root.tf.Find(path.Substring(root.name.Length + 1));
            return t?.go;
        }

        GameObject Obtain(string path)
        {
            if (path.StartsWith(root.name + "/") && root.tf.Find(path.Split('/')[0]) is null) path = path.Substring(root.name.Length + 1);
            if (path == root.name || path == ".") return root;
            GameObject cur = root;
            foreach (string part in path.Split('/'))
            {
                Transform next = cur.tf.kids.Find(k => k.go.name == part);
                if (next is null)
                {
                    GameObject g = new GameObject(part, false, cur.tf is RectTransform);
                    g.tf.up = cur.tf;
                    cur.tf.kids.Add(g.tf);
                    next = g.tf;
                }
                cur = next.go;
            }
            return cur;
        }

        void Apply(GameObject go, List<Component> comps, string key, string value)
        {
            switch (key)
            {
                case "pos":
                    go.tf.lp = (Vector3)Parse(value, typeof(Vector3));
                    return;
                case "scale":
                    go.tf.ls = (Vector3)Parse(value, typeof(Vector3));
                    return;
                case "rot":
                    go.tf.lr = Quaternion.Euler((Vector3)Parse(value, typeof(Vector3)));
                    return;
                case "tag":
                    go.tag = Unquote(value);
                    return;
                case "layer":
                    go.layer = int.TryParse(value, out int n) ? n : LayerMask.NameToLayer(Unquote(value));
                    if (go.layer < 0) throw Error("no layer " + value);
                    return;
            }
            comps = comps.Concat(go.comps.Except(comps)).ToList();
            string[] parts = key.Split('.');
            object target = null;
            int start = 0;
            if (parts.Length > 1)
            {
                target = comps.FirstOrDefault(c => c.GetType().Name == parts[0] || c.GetType().FullName == parts[0]);
                if (target != null) start = 1;
            }
            if (target == null) target = comps.FirstOrDefault(c => Member(c.GetType(), Name(parts[0])) != null);
            if (target == null) throw Error("no component on " + go.name + " has " + key);
            Set(target, parts, start, value);
        }

        static string Name(string segment)
        {
            int b = segment.IndexOf('[');
            return b < 0 ? segment : segment.Substring(0, b);
        }

        static MemberInfo Member(Type t, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetField(name, flags) ?? t.GetProperties(flags).FirstOrDefault(p => p.Name == name && p.CanWrite && p.GetIndexParameters().Length == 0);
                if (m != null) return m;
            }
            return null;
        }

        static Type TypeOf(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
        static object Get(MemberInfo m, object o) { return m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o); }

        static void Put(MemberInfo m, object o, object v)
        {
            if (m is FieldInfo f) f.SetValue(o, v);
            else ((PropertyInfo)m).SetValue(o, v);
        }

        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t == typeof(string)) return "";
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // Sets parts[i..] below obj; returns obj (a boxed struct comes back changed).
        object Set(object obj, string[] parts, int i, string value)
        {
            string seg = parts[i];
            string name = Name(seg);
            MemberInfo m = Member(obj.GetType(), name);
            if (m == null) throw Error(obj.GetType().Name + " has no member " + name);
            Type mt = TypeOf(m);
            bool last = i == parts.Length - 1;
            if (name == seg)
            {
                Put(m, obj, last ? Parse(value, mt) : Set(Get(m, obj) ?? Create(mt), parts, i + 1, value));
                return obj;
            }
            int index = int.Parse(seg.Substring(name.Length + 1).TrimEnd(']'));
            Type et = mt.IsArray ? mt.GetElementType() : mt.GetGenericArguments()[0];
            IList list = (IList)Get(m, obj);
            if (mt.IsArray)
            {
                Array grown = Array.CreateInstance(et, Math.Max(index + 1, list?.Count ?? 0));
                if (list != null) ((Array)list).CopyTo(grown, 0);
                list = grown;
            }
            else if (list == null)
            {
                list = (IList)Activator.CreateInstance(mt);
            }
            while (list.Count <= index) list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
            list[index] = last ? Parse(value, et) : Set(list[index] ?? Create(et), parts, i + 1, value);
            Put(m, obj, list);
            return obj;
        }

        object Parse(string v, Type t)
        {
            v = v.Trim();
            if (t == typeof(string)) return Unquote(v);
            if (v == "null") return null;
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsEnum) return Enum.Parse(t, v.Replace('|', ','));
            if (t.IsPrimitive) return Convert.ChangeType(Number(v), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                List<string> items = Split(Strip(v), ',');
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray) list[i] = Parse(items[i], et);
                    else list.Add(Parse(items[i], et));
                }
                return list;
            }
            if (t == typeof(AnimationCurve)) return new AnimationCurve { keys = Split(Strip(v), ',').Select(x => (float)Number(x)).ToArray() };
            if (t == typeof(Quaternion)) return Quaternion.Euler((Vector3)Parse(v, typeof(Vector3)));
            if (t.IsValueType)
            {
                float[] nums = Split(Strip(v), ',').Select(x => (float)Number(x)).ToArray();
                object box = t == typeof(Color) ? new Color(0, 0, 0, 1) : Activator.CreateInstance(t);
                MemberInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                if (fields.Length == 0) fields = t.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanWrite).ToArray();
                for (int i = 0; i < nums.Length && i < fields.Length; i++) Put(fields[i], box, Convert.ChangeType(nums[i], TypeOf(fields[i])));
                return box;
            }
            if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                string path = Unquote(v);
                GameObject g = Find(path) ?? Resources.Load(path, typeof(GameObject)) as GameObject;
                if (g is null) throw Error("no object or prefab " + path);
                if (!typeof(Component).IsAssignableFrom(t)) return g;
                Component c = g.comps.FirstOrDefault(t.IsInstanceOfType);
                if (c is null) throw Error("no " + t.Name + " on " + path);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(Unquote(v), t);
            throw Error("cannot read a " + t.Name + " from " + v);
        }

        static double Number(string s) { return double.Parse(s.Trim().TrimEnd('f', 'F'), CultureInfo.InvariantCulture); }

        static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        static string Strip(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && (s[0] == '(' || s[0] == '[') ? s.Substring(1, s.Length - 2) : s;
        }

        // Splits on sep outside quotes, brackets and parens; empty items are dropped.
        static List<string> Split(string s, char sep)
        {
            List<string> parts = new List<string>();
            StringBuilder cur = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (char ch in s)
            {
                if (ch == '"') quoted = !quoted;
                else if (!quoted && (ch == '(' || ch == '[')) depth++;
                else if (!quoted && (ch == ')' || ch == ']')) depth--;
                if (!quoted && depth == 0 && (ch == sep || sep == ' ' && char.IsWhiteSpace(ch)))
                {
                    if (cur.ToString().Trim().Length > 0) parts.Add(cur.ToString().Trim());
                    cur.Clear();
                    continue;
                }
                cur.Append(ch);
            }
            if (cur.ToString().Trim().Length > 0) parts.Add(cur.ToString().Trim());
            return parts;
        }
    }

    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>
        /// Unity keeps PlayerPrefs in per-platform storage; this stub writes a tab-separated text
        /// file under Engine.persistentPath instead, one line per key, holding a type letter, the
        /// escaped key and the value.
        /// </summary>
        static string FilePath { get { return Path.Combine(Engine.persistentPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            data.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Uri.UnescapeDataString(p[1]);
                if (p[0] == "i") data[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                else data[key] = Uri.UnescapeDataString(p[2]);
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.persistentPath);
            File.WriteAllLines(FilePath, data.Select(kv => (kv.Value is int ? "i\t" : "s\t") + Uri.EscapeDataString(kv.Key) + "\t"
                + (kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : Uri.EscapeDataString((string)kv.Value))));
        }

        public static bool HasKey(string key) { return data.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue) { return data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static void SetInt(string key, int value)
        {
            // Every set rewrites the whole file at once, unlike Unity, which holds changes in
            // memory until PlayerPrefs.Save or quit; SetString does the same.
            data[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            data[key] = value ?? "";
            Save();
        }
    }

    public class Application
    {
        public static string persistentDataPath { get { return Engine.persistentPath; } }

        /// <summary>
        /// No browser is opened; the URL is only added to Engine.OpenedUrls, unlike Unity, which
        /// hands it to the system.
        /// </summary>
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName }; }

        // Like Unity, the switch happens at the end of the current frame (at once when called outside a frame):
        // the old scene's objects not marked DontDestroyOnLoad end, then Engine.SceneBuilder builds the new one.
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
