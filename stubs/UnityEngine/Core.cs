// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        internal bool dying;
        string objName;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return objName; }
        internal virtual void SetName(string value) { objName = value; }

        static bool Dead(Object o) { return o is null || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool a = Dead(x), b = Dead(y);
            return a || b ? a && b : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o is null && destroyed; }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.Kill(obj); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent); }

        /// <summary>
        /// A component or child object marks its root to be kept here, unlike Unity, which only
        /// keeps root objects and only warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null)) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T g) return g;
                foreach (Component c in go.comps)
                {
                    if (c is T t) return t;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal Transform tf;
        internal bool self = true;
        internal bool live;
        internal bool keep;

        public GameObject(string name) : this(name, true, false) { }

        internal GameObject(string name, bool live, bool rect)
        {
            this.name = name;
            tf = rect ? new RectTransform() : new Transform();
            tf.go = this;
            comps.Add(tf);
            this.live = live;
            if (live) Engine.objects.Add(this);
        }

        public Transform transform { get { return tf; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && (tf.up is null || tf.up.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool parentActive = tf.up is null || tf.up.go.activeInHierarchy;
            self = value;
            if (!live || destroyed || !parentActive) return;
            if (value) Engine.Activate(this);
            else Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform) && tf is RectTransform) return tf;
            if (type == typeof(RectTransform))
            {
                RectTransform r = new RectTransform();
                r.Take(tf);
                tf = r;
                comps[0] = r;
                return r;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && live)
            {
                Engine.behaviours.Add(mb);
                if (activeInHierarchy) Engine.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in comps)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject g in tf.Tree())
            {
                if (!g.activeInHierarchy) continue;
                T t = g.GetComponent<T>();
                if (!(t is null)) return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            foreach (GameObject g in tf.Tree())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.comps)
                {
                    if (c is T t) list.Add(t);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.tf; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        internal override string GetName() { return go is null ? base.GetName() : go.name; }
        internal override void SetName(string value) { if (go is null) base.SetName(value); else go.name = value; }

        public bool CompareTag(string tag) { return go.tag == tag; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = go.tf; !(t is null); t = t.up)
            {
                if (!t.go.activeInHierarchy) continue;
                T c = t.go.GetComponent<T>();
                if (!(c is null)) return c;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }

        internal bool isActiveAndEnabled { get { return on && !(go is null) && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool running;

        public MonoBehaviour() { }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator e = Engine.Call(this, methodName) as IEnumerator;
            return e == null ? null : Engine.StartCoroutine(this, e, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.root == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.name == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.owner == this && i.name == methodName); }
    }

    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        internal Transform up;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp;
        internal Vector3 ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        internal void Take(Transform old)
        {
            go = old.go;
            up = old.up;
            kids = old.kids;
            lp = old.lp;
            ls = old.ls;
            lr = old.lr;
            foreach (Transform k in kids) k.up = this;
            if (!(up is null)) up.kids[up.kids.IndexOf(old)] = this;
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return go;
            foreach (Transform k in kids.ToArray())
            {
                foreach (GameObject g in k.Tree()) yield return g;
            }
        }

        internal Transform root { get { return up is null ? this : up.root; } }

        public Transform parent { get { return up; } set { SetParent(value, true); } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.kids.Find(k => k.go.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)up) return;
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (!(up is null)) up.kids.Remove(this);
            up = p;
            if (!(p is null)) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
            }
            bool now = go.activeInHierarchy;
            if (go.live && !go.destroyed && was != now)
            {
                if (now) Engine.Activate(go);
                else Engine.Deactivate(go);
            }
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }

        internal Vector3 lossyScale { get { return up is null ? ls : Vector3.Scale(up.lossyScale, ls); } }

        internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 v = rotation.Inverse() * (w - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public Vector3 position
        {
            get { return up is null ? lp : up.TransformPoint(lp); }
            set { lp = up is null ? value : up.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return up is null ? lr : up.rotation * lr; }
            set { lr = up is null ? value : up.rotation.Inverse() * value; }
        }

        public void Translate(Vector3 translation) { position = position + rotation * translation; }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            Vector3 v = new Vector3(x, y, z);
            position = position + (relativeTo == Space.World ? v : rotation * v);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Read and written as the x and y of the local position, unlike Unity, where it is
        /// measured from the anchor reference point and differs once anchors are not centered.
        /// </summary>
        public Vector2 anchoredPosition { get { return lp; } set { lp = new Vector3(value.x, value.y, lp.z); } }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string name;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }
}
