// Stand-in for the Unity engine's Object.Instantiate: not Unity; a deep copy of a GameObject hierarchy with internal references remapped.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy in two passes. The first creates every object and component
    /// and records each old-to-new pair in a reference map. The second copies transforms and
    /// fields, so references inside the hierarchy point at the copies. The clones are then
    /// registered with UnityHost and the active ones activated.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool stays, Vector3? pos, Quaternion? rot)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                Object o = (Object)Copy(original, map, RuntimeHelpers.GetUninitializedObject(original.GetType()));
                o.id = Object.NewId();
                o.destroyed = false;
                o.name = original.name + "(Clone)";
                return o;
            }
            List<GameObject> gos = new List<GameObject>();
            src.transform.Collect(gos, true);
            foreach (GameObject g in gos)
            {
                GameObject c = new GameObject(g.name, true) { tag = g.tag, layer = g.layer, active = g.active };
                map[g] = c;
                foreach (Component sc in g.comps)
                {
                    Component cc = (Component)Activator.CreateInstance(sc.GetType(), true);
                    cc.go = c;
                    c.comps.Add(cc);
                    map[sc] = cc;
                }
            }
            foreach (GameObject g in gos)
            {
                Transform st = g.transform, ct = ((GameObject)map[g]).transform;
                ct.lp = st.lp; ct.lr = st.lr; ct.ls = st.ls;
                ct.par = ReferenceEquals(g, src) ? null : (Transform)map[st.par];
                foreach (Transform ch in st.children) ct.children.Add((Transform)map[ch]);
                foreach (Component sc in g.comps)
                {
                    Component cc = (Component)map[sc];
                    if (sc is Behaviour sb) ((Behaviour)cc).enabled = sb.enabled;
                    for (Type t = sc.GetType(); t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(Fields))
                            if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(cc, Value(f.GetValue(sc), map));
                }
            }
            GameObject root = (GameObject)map[src];
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            if (!(parent is null))
            {
                Vector3 wp = src.transform.position, ws = src.transform.lossyScale;
                Quaternion wr = src.transform.rotation;
                rt.par = parent;
                parent.children.Add(rt);
                if (stays && !pos.HasValue)
                {
                    rt.position = wp;
                    rt.rotation = wr;
                    Vector3 ps = parent.lossyScale;
                    rt.ls = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
                }
            }
            if (pos.HasValue)
            {
                rt.position = pos.Value;
                rt.rotation = rot.Value;
            }
            foreach (GameObject g in gos)
            {
                GameObject c = (GameObject)map[g];
                UnityHost.objects.Add(c);
                foreach (Component cc in c.comps) if (cc is MonoBehaviour mb) UnityHost.behaviours.Add(mb);
            }
            foreach (GameObject g in gos)
            {
                GameObject c = (GameObject)map[g];
                if (c.activeInHierarchy) UnityHost.Activate(c);
            }
            return (Object)map[original];
        }

        static bool IsPlain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (!t.IsValueType) return false;
            if (plain.TryGetValue(t, out bool p)) return p;
            plain[t] = true;
            foreach (FieldInfo f in t.GetFields(Fields)) p |= !IsPlain(f.FieldType);
            return plain[t] = !p;
        }

        static object Value(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object m)) return m;
            Type t = v.GetType();
            if (v is Object || IsPlain(t) || v is Type || v is MemberInfo) return v;
            if (v is Delegate d) return Remap(d, map);
            if (t.IsArray)
            {
                Array a = (Array)((Array)v).Clone();
                map[v] = a;
                if (a.Rank == 1 && !IsPlain(t.GetElementType()))
                    for (int i = 0; i < a.Length; i++) a.SetValue(Value(a.GetValue(i), map), i);
                return a;
            }
            if (!t.IsValueType && (t.Attributes & TypeAttributes.Serializable) == 0) return v;
            object c = RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) map[v] = c;
            return Copy(v, map, c);
        }

        static object Copy(object src, Dictionary<object, object> map, object dst)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) f.SetValue(dst, Value(f.GetValue(src), map));
            return dst;
        }

        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate[] list = d.GetInvocationList();
            bool changed = false;
            for (int i = 0; i < list.Length; i++)
                if (list[i].Target != null && map.TryGetValue(list[i].Target, out object nt))
                {
                    list[i] = Delegate.CreateDelegate(list[i].GetType(), nt, list[i].Method);
                    changed = true;
                }
            return changed ? Delegate.Combine(list) : d;
        }
    }
}
