// Stand-in for the Unity engine API (UnityEngine.Object, GameObject, Component, Behaviour, ScriptableObject, TextAsset): not Unity, only what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = NewId();
        internal bool destroyed;
        string objName = "";

        public string name
        {
            get { Component c = this as Component; return c != null && !(c.go is null) ? c.go.name : objName; }
            set { Component c = this as Component; if (c != null && !(c.go is null)) c.go.name = value; else objName = value; }
        }

        internal static int NewId() { return ++nextId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Cloner.Clone(original, parent, worldPositionStays, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) UnityHost.pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.t + t));
        }
        public static void DestroyImmediate(Object obj) { UnityHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (!(g is null)) g.ddol = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject g in UnityHost.objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }
        public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, ddol, asset;
        string tagName = "Untagged";
        /// <summary>
        /// Here layer is a plain field that takes any int, while Unity's layer property rejects
        /// values outside 0 to 31 with an error.
        /// </summary>
        public int layer;

        internal GameObject(string name, bool raw) { this.name = name; }
        public GameObject(string name)
        {
            this.name = name;
            comps.Add(new Transform { go = this });
            UnityHost.objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)comps[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub. Unity throws when you set a tag that is
        /// not defined in its tag manager.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        /// <summary>
        /// This only compares the strings, whereas Unity's CompareTag logs an error when the tag is
        /// not defined.
        /// </summary>
        public bool CompareTag(string t) { return tagName == t; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                Transform p = transform.par;
                return p is null ? !asset : p.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active != value) Activation(() => active = value);
        }

        internal void Activation(Action change)
        {
            List<GameObject> list = new List<GameObject>();
            transform.Collect(list, true);
            bool[] was = list.ConvertAll(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < list.Count; i++)
            {
                bool now = list[i].activeInHierarchy;
                if (now && !was[i]) UnityHost.Activate(list[i]);
                else if (!now && was[i]) UnityHost.Deactivate(list[i]);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return ReplaceTransform(t);
            // Only the first type named in each RequireComponent attribute is added here. Unity's
            // RequireComponent can name up to three types and adds all of them.
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                UnityHost.behaviours.Add(mb);
                if (activeInHierarchy) UnityHost.Wake(mb);
            }
            return c;
        }

        Transform ReplaceTransform(Type t)
        {
            Transform old = transform;
            if (t.IsInstanceOfType(old)) return old;
            Transform n = (Transform)Activator.CreateInstance(t, true);
            n.go = this;
            n.par = old.par;
            n.children.AddRange(old.children);
            n.lp = old.lp; n.lr = old.lr; n.ls = old.ls;
            if (!(n.par is null)) n.par.children[n.par.children.IndexOf(old)] = n;
            foreach (Transform c in n.children) c.par = n;
            old.destroyed = true;
            comps[0] = n;
            return n;
        }

        public Component GetComponent(Type t)
        {
            foreach (Component c in comps) if (t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T r) return r;
            return default(T);
        }
        public T[] GetComponents<T>() { return Find<T>(false, true, false).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { List<T> l = Find<T>(true, includeInactive, true); return l.Count > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return Find<T>(true, false, false).ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Find<T>(true, includeInactive, false).ToArray(); }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { T[] a = GetComponentsInParent<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> r = new List<T>();
            for (Transform p = transform; !(p is null); p = p.par)
                if (includeInactive || p.go.activeInHierarchy)
                    foreach (Component c in p.go.comps) if (c is T x) r.Add(x);
            return r.ToArray();
        }

        List<T> Find<T>(bool children, bool inactive, bool first, Type t = null)
        {
            List<GameObject> gos = new List<GameObject>();
            if (children) transform.Collect(gos, inactive);
            else gos.Add(this);
            List<T> r = new List<T>();
            foreach (GameObject g in gos)
                foreach (Component c in g.comps)
                    if (c is T x && (t == null || t.IsInstanceOfType(c)))
                    {
                        r.Add(x);
                        if (first) return r;
                    }
            return r;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!UnityHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in UnityHost.objects)
            {
                if (!g.activeInHierarchy) continue;
                if (g.name == name) return g;
                if (name.Contains("/") && g.transform.par is null && name.StartsWith(g.name + "/"))
                {
                    Transform t = g.transform.Find(name.Substring(g.name.Length + 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in UnityHost.objects) if (g.tagName == tag && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool en = true;
        public bool enabled
        {
            get { return en; }
            set
            {
                if (en == value) return;
                en = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && !(go is null) && go.activeInHierarchy && mb.awoken)
                {
                    if (value) UnityHost.Enable(mb);
                    else UnityHost.Disable(mb);
                }
            }
        }
    }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        string content;
        internal TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }
}
