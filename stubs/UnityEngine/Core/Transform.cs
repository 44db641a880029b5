// Stand-in for the Unity engine API (UnityEngine.Transform, RectTransform): not Unity, only what the game's scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform par;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        internal void Collect(List<GameObject> list, bool inactive)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.Add(go);
            foreach (Transform c in children) c.Collect(list, inactive);
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return par is null ? lp : par.TransformPoint(lp); }
            set { lp = par is null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par is null ? lr : par.rotation * lr; }
            set { lr = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par is null ? ls : Vector3.Scale(par.lossyScale, ls); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Matrix4x4 localToWorldMatrix { get { return (par is null ? Matrix4x4.identity : par.localToWorldMatrix) * Matrix4x4.TRS(lp, lr, ls); } }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// There is no check that p is this transform or one of its descendants, so a cycle can be
        /// built here; Unity refuses such a parent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, sc = lossyScale;
            Quaternion wr = rotation;
            go.Activation(() =>
            {
                if (!(par is null)) UnityHost.Drop(par.children, this);
                par = p;
                if (!(p is null)) p.children.Add(this);
            });
            if (!worldPositionStays) return;
            position = wp;
            rotation = wr;
            Vector3 ps = par is null ? Vector3.one : par.lossyScale;
            ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; !(t is null); t = t.par) if (ReferenceEquals(t, p)) return true;
            return false;
        }
        public Transform FindChild(string n) { return Find(n); }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }
        public void SetAsLastSibling()
        {
            if (par is null) return;
            UnityHost.Drop(par.children, this);
            par.children.Add(this);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return par is null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((par is null ? p : par.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        public void Rotate(Vector3 eulers) { lr = lr * Quaternion.Euler(eulers); }
        public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// Reads and writes localPosition directly whatever the anchors and pivot are, unlike
        /// Unity, where anchoredPosition is measured from the anchor reference point and equals
        /// localPosition only when that point coincides with the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }

        public Rect rect
        {
            get
            {
                RectTransform p = par as RectTransform;
                Vector2 s = sizeDelta;
                if (!(p is null)) s += Vector2.Scale(p.rect.size, anchorMax - anchorMin);
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }
    }
}
