// Stand-in for the Unity engine (UnityEngine): the frame loop, messages, coroutines, invokes, destruction, cloning and the driver the host and tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string name;
            internal double due;
            internal float rate;
        }

        class Doom
        {
            internal Object obj;
            internal double at;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<Doom> doomed = new List<Doom>();
        static List<KeyValuePair<int, GameObject>> uiEvents = new List<KeyValuePair<int, GameObject>>();
        internal static GameObject hover;
        internal static bool overUI;
        internal static bool inStep;
        internal static string pendingScene;
        internal static string sceneName = "";
        internal static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static string persistentPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        internal static HashSet<string> guiPresses = new HashSet<string>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static event Action OnReset;
        public static event Action OnFrame;
        public static Action<string> SceneBuilder;
        public static List<string> GuiDrawn { get; } = new List<string>();
        public static List<string> OpenedUrls { get; } = new List<string>();
        // Exceptions thrown by game code during messages, coroutines and invokes (Unity logs them and goes on).
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static IEnumerable<GameObject> AllObjects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

        public static void Reset(string resourcesPath, string persistentDataPath)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.comps) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            uiEvents.Clear();
            hover = null;
            overUI = false;
            inStep = false;
            pendingScene = null;
            sceneName = "";
            Engine.resourcesPath = resourcesPath;
            persistentPath = persistentDataPath;
            guiPresses.Clear();
            GuiDrawn.Clear();
            OpenedUrls.Clear();
            Errors.Clear();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            EventSystem.current = null;
            GUI.skin = null;
            Resources.Reset();
            PlayerPrefs.Load();
            Physics2D.Reset();
            OnReset?.Invoke();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds * 60);
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>
        /// Unlike Unity, a frame here sends no FixedUpdate and steps 2D physics once, after
        /// LateUpdate and the coroutines, instead of in the fixed-timestep loop that runs before
        /// Update.
        /// </summary>
        public static void Step()
        {
            inStep = true;
            Time.Advance();
            Input.Begin(uiEvents.Exists(e => e.Key == 0));
            overUI = uiEvents.Count > 0;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.running && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            DispatchUI();
            Each("Update");
            RunCoroutines();
            RunInvokes();
            Guard(() => OnFrame?.Invoke());
            Each("LateUpdate");
            Physics2D.Simulate();
            RunGUI();
            Reap();
            if (pendingScene != null) LoadNow();
            Input.End();
            overUI = false;
            inStep = false;
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.running && mb.started && !mb.destroyed) Send(mb, message);
            }
        }

        // ---- driver input ----

        public static void PointerDown(Vector2 screenPos) { Input.Down(screenPos); }
        public static void PointerUp() { Input.Up(); }
        public static void PressKey(KeyCode key) { Input.keysQueued.Add(key); }
        public static void Click(GameObject ui) { uiEvents.Add(new KeyValuePair<int, GameObject>(0, ui)); }
        public static void PointerEnter(GameObject ui) { uiEvents.Add(new KeyValuePair<int, GameObject>(1, ui)); }
        public static void PointerExit(GameObject ui) { uiEvents.Add(new KeyValuePair<int, GameObject>(2, ui)); }
        public static void PointerUpOn(GameObject ui) { uiEvents.Add(new KeyValuePair<int, GameObject>(3, ui)); }
        public static void PressGUI(string label) { guiPresses.Add(label); }

        static void DispatchUI()
        {
            KeyValuePair<int, GameObject>[] events = uiEvents.ToArray();
            uiEvents.Clear();
            foreach (KeyValuePair<int, GameObject> e in events)
            {
                GameObject go = e.Value;
                if (go == null || !go.activeInHierarchy) continue;
                PointerEventData data = new PointerEventData(EventSystem.current);
                switch (e.Key)
                {
                    case 0:
                        Raise<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                        break;
                    case 1:
                        hover = go;
                        Raise<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                        break;
                    case 2:
                        hover = null;
                        Raise<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                        break;
                    default:
                        hover = null;
                        Raise<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                        break;
                }
            }
        }

        // Like Unity's event dispatch: the nearest object (itself, then its parents) with a handler gets the event.
        static void Raise<T>(GameObject go, Action<T> act)
        {
            for (Transform t = go.tf; !(t is null); t = t.up)
            {
                Component[] handlers = t.go.comps.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToArray();
                if (handlers.Length == 0) continue;
                foreach (Component h in handlers) Guard(() => act((T)(object)h));
                return;
            }
        }

        /// <summary>
        /// OnGUI is sent once per frame here, while Unity calls it once for each GUI event, often
        /// several times a frame.
        /// </summary>
        static void RunGUI()
        {
            MonoBehaviour[] drawers = behaviours.Where(mb => mb.running && !mb.destroyed && Find(mb.GetType(), "OnGUI", 0) != null).ToArray();
            if (drawers.Length > 0) GuiDrawn.Clear();
            foreach (MonoBehaviour mb in drawers)
            {
                if (mb.running && !mb.destroyed) Send(mb, "OnGUI");
            }
            guiPresses.Clear();
        }

        // ---- messages ----

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static MethodInfo Find(Type type, string name, int args)
        {
            (Type, string, int) key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        // Calls a Unity message if the behaviour has it; an IEnumerator result runs as a coroutine.
        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo m = arg == null ? null : Find(mb.GetType(), message, 1);
            object[] args = m == null ? null : new[] { arg };
            if (m == null) m = Find(mb.GetType(), message, 0);
            if (m == null) return;
            try
            {
                if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        // Calls a method by name (Invoke, StartCoroutine(string)).
        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, 0);
            if (m == null)
            {
                Report(new MissingMethodException(mb.GetType().Name, name));
                return null;
            }
            try
            {
                return m.Invoke(mb, null);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.running && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.running = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in root.tf.Tree())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.comps.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Wake(mb);
                }
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject g in root.tf.Tree())
            {
                foreach (Component c in g.comps.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    StopCoroutines(mb, co => true);
                    if (mb.running && !g.activeInHierarchy)
                    {
                        mb.running = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.go is null || !mb.go.live || mb.destroyed) return;
            if (mb.enabled && mb.awoken && !mb.running && mb.go.activeInHierarchy)
            {
                mb.running = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.running)
            {
                mb.running = false;
                Send(mb, "OnDisable");
            }
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            // An inactive or destroyed owner gives null silently here, while Unity logs an error
            // when a coroutine is started on an inactive object.
            if (routine == null || mb.destroyed || !mb.go.live || !mb.go.activeInHierarchy) return null;
            Coroutine co = new Coroutine { owner = mb, root = routine, name = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)mb && which(co)) co.done = true;
            }
        }

        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner)
                {
                    co.stack.Push(inner);
                    continue;
                }
                co.wait = y;
                if (y is WaitForSeconds w) co.until = Time.now + w.seconds;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.frame == Time.frameCount) continue;
                if (co.owner.destroyed)
                {
                    co.done = true;
                    continue;
                }
                bool ready = co.wait is WaitForSeconds ? Time.now + 1e-6 >= co.until
                    : co.wait is Coroutine inner ? inner.done : true;
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            invokes.Add(new Invocation { owner = mb, name = name, due = Time.now + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.owner.destroyed)
                {
                    invokes.Remove(inv);
                    continue;
                }
                if (Time.now + 1e-6 < inv.due) continue;
                if (inv.rate > 0) inv.due += inv.rate;
                else invokes.Remove(inv);
                Call(inv.owner, inv.name);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (t <= 0)
            {
                if (obj.dying) return;
                obj.dying = true;
            }
            doomed.Add(new Doom { obj = obj, at = t <= 0 ? -1 : Time.now + t });
        }

        static void Reap()
        {
            while (true)
            {
                Doom[] due = doomed.Where(d => d.at <= Time.now + 1e-6).ToArray();
                if (due.Length == 0) return;
                doomed.RemoveAll(d => due.Contains(d));
                foreach (Doom d in due) Kill(d.obj);
            }
        }

        internal static void Kill(Object obj)
        {
            // Destroying a Transform is ignored silently here, while Unity refuses it and logs an
            // error.
            if (obj is null || obj.destroyed || obj is Transform) return;
            if (obj is GameObject go) KillTree(go);
            else if (obj is Component c) KillComponent(c);
            else obj.destroyed = true;
        }

        static void KillTree(GameObject go)
        {
            List<GameObject> tree = go.tf.Tree().ToList();
            if (go.live)
            {
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.comps.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.running)
                        {
                            mb.running = false;
                            Send(mb, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.comps.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                    }
                }
            }
            if (!(go.tf.up is null)) go.tf.up.kids.Remove(go.tf);
            go.tf.up = null;
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.comps) c.destroyed = true;
            }
            Forget();
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb && !(c.go is null) && c.go.live)
            {
                if (mb.running)
                {
                    mb.running = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.go?.comps.Remove(c);
            Forget();
        }

        static void Forget()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
            foreach (Coroutine co in coroutines)
            {
                if (co.owner.destroyed) co.done = true;
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            pendingScene = name;
            if (!inStep) LoadNow();
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.tf.up is null && !go.keep && !go.destroyed) KillTree(go);
            }
            sceneName = name;
            Guard(() => SceneBuilder?.Invoke(name));
        }

        // ---- instantiation ----

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            // Any Object that is neither a GameObject nor a Component comes back as the same
            // instance, while Unity's Instantiate makes a new copy, for example of a
            // ScriptableObject.
            if (src is null) return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject copy = CopyTree(src, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, sc.GetType(), map);
            }
            copy.name = src.name + "(Clone)";
            if (parent is null)
            {
                copy.tf.lp = src.tf.position;
                copy.tf.lr = src.tf.rotation;
            }
            else
            {
                copy.tf.up = parent;
                parent.kids.Add(copy.tf);
            }
            if (copy.activeInHierarchy) Activate(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, true, src.tf is RectTransform);
            g.tag = src.tag;
            g.layer = src.layer;
            g.self = src.self;
            g.tf.lp = src.tf.lp;
            g.tf.lr = src.tf.lr;
            g.tf.ls = src.tf.ls;
            if (src.tf is RectTransform r) ((RectTransform)g.tf).sizeDelta = r.sizeDelta;
            map[src] = g;
            map[src.tf] = g.tf;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                if (n is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (Transform k in src.tf.kids)
            {
                GameObject kc = CopyTree(k.go, map);
                kc.tf.up = g.tf;
                g.tf.kids.Add(kc.tf);
            }
            return g;
        }

        static readonly Type[] bases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        // Copies what Unity would serialize: fields of serializable types; in game code only public or [SerializeField] ones.
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && !bases.Contains(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !Serializable(f.FieldType)) continue;
                    if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (e != null) return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
            if (t.IsGenericType) return false;
            return t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is UnityEngine.Events.UnityEventBase ev) return ev.Copy();
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList list)
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in list) n.Add(CopyValue(x, map));
                return n;
            }
            if (t.IsValueType) return v;
            object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, c, t, map);
            return c;
        }

        internal class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(Object o) { return o.id; }
        }
    }
}
