// Stand-in for the Unity engine API (UnityEngine.UI: Graphic, MaskableGraphic, Text, Image, VertexHelper, UIVertex): not Unity, only what the game's scripts call; meshes are built into a VertexHelper, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position, normal;
        public Color32 color;
        public Vector2 uv0;
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();


        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) { verts.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
        }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void Dispose() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [NonSerialized] readonly VertexHelper mesh = new VertexHelper();
        [NonSerialized] bool dirty = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetAllDirty() { dirty = true; }
        public virtual void SetVerticesDirty() { dirty = true; }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }

        // The canvas rebuild that Unity runs before rendering: a dirty graphic refills its mesh once a frame.
        void LateUpdate()
        {
            if (!dirty) return;
            dirty = false;
            OnPopulateMesh(mesh);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform == null ? new Rect() : rectTransform.rect;
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// Text here fills the same plain quad as Graphic, not glyphs; Unity's Text lays out its string
    /// into the mesh.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { if (m_Text != (value ?? "")) { m_Text = value ?? ""; SetVerticesDirty(); } }
        }
    }

    /// <summary>
    /// sprite and preserveAspect never change this stub's mesh, unlike Unity's Image, which draws
    /// the sprite.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public bool preserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
    }
}
