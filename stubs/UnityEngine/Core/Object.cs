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
        public int GetInstanceID() { return id; }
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
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) UnityHost.pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.t + t));
        }
        public static void DestroyImmediate(Object obj) { UnityHost.DestroyNow(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { UnityHost.DestroyNow(obj); }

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
        public int layer;

        internal GameObject(string name, bool raw) { this.name = name; }
        public GameObject() : this("New Game Object") { }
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
        public string tag { get { return tagName; } set { tagName = value; } }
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
        public Component GetComponent(string type)
        {
            foreach (Component c in comps) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T r) return r;
            return default(T);
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return Find<T>(false, true, false).ToArray(); }
        public Component[] GetComponents(Type t) { return Find<Component>(false, true, false, t).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { List<T> l = Find<T>(true, includeInactive, true); return l.Count > 0 ? l[0] : default(T); }
        public Component GetComponentInChildren(Type t) { List<Component> l = Find<Component>(true, false, true, t); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>() { return Find<T>(true, false, false).ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Find<T>(true, includeInactive, false).ToArray(); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return Find<Component>(true, includeInactive, false, t).ToArray(); }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { T[] a = GetComponentsInParent<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public Component GetComponentInParent(Type t)
        {
            for (Transform p = transform; !(p is null); p = p.par)
                if (p.go.activeInHierarchy && p.go.GetComponent(t) != null) return p.go.GetComponent(t);
            return null;
        }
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
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!UnityHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            List<GameObject> gos = new List<GameObject>();
            transform.Collect(gos, false);
            bool any = false;
            foreach (GameObject g in gos) any |= UnityHost.Send(g, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver && activeInHierarchy) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform p = transform; !(p is null); p = p.par) any |= UnityHost.Send(p.go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver && activeInHierarchy) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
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
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return UnityHost.objects.FindAll(g => g.tagName == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T component) { return go.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public Component[] GetComponents(Type t) { return go.GetComponents(t); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return go.GetComponentsInChildren(t, includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return go.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type t) { return go.GetComponentInParent(t); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, parameter, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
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
        public bool isActiveAndEnabled { get { return en && !(go is null) && go.activeInHierarchy; } }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type t)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(t, true);
            UnityHost.Send(so, "Awake", null);
            UnityHost.Send(so, "OnEnable", null);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class TextAsset : Object
    {
        string content;
        byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        internal TextAsset(string text, byte[] bytes) { content = text; data = bytes; }
        public string text { get { return content; } }
        public byte[] bytes { get { return data ?? System.Text.Encoding.UTF8.GetBytes(content); } }
        public override string ToString() { return content; }
    }
}
