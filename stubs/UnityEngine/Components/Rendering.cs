// Stand-in for the Unity engine API (UnityEngine rendering: Renderer, Material, Shader, Texture, Sprite, Mesh, Light, Camera, RenderSettings, Skybox, GL, Gizmos, GUILayout): not Unity, only what the game's scripts call; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name gives a Shader in this stub, made on first request and the same one
            // returned after, unlike Unity, which returns null for a shader it cannot find.
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The width and height are ignored in this stub, unlike Unity, where the texture is
        /// created with that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture == null ? "" : texture.name };
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        HashSet<string> keywords = new HashSet<string>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            keywords = new HashSet<string>(source.keywords);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : vectors.TryGetValue(name, out Vector4 v) ? new Color(v.x, v.y, v.z, v.w) : Color.white; }
        public void SetColor(string name, Color value) { colors[name] = value; vectors.Remove(name); }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out Vector4 v) ? v : colors.TryGetValue(name, out Color c) ? new Vector4(c.r, c.g, c.b, c.a) : Vector4.zero; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; colors.Remove(name); }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = new Material[0];
        bool own;


        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; else mats = (Material[])mats.Clone(); mats[0] = value; own = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); own = false; } }

        public Material material
        {
            get { Own(); return sharedMaterial; }
            set { sharedMaterial = value; own = true; }
        }
        public Material[] materials
        {
            get { Own(); return (Material[])mats.Clone(); }
            set { sharedMaterials = value; own = true; }
        }

        void Own()
        {
            if (own) return;
            own = true;
            mats = (Material[])mats.Clone();
            for (int i = 0; i < mats.Length; i++)
                if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer { }

    public class MeshFilter : Component { }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public LightShadows shadows = LightShadows.None;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        float[] cullDistances = new float[32];
        Matrix4x4? customProjection;

        public static Camera[] allCameras
        {
            get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); }
        }
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public float[] layerCullDistances
        {
            get { return (float[])cullDistances.Clone(); }
            set { cullDistances = (float[])value.Clone(); }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection.HasValue) return customProjection.Value;
                float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), n = nearClipPlane, fa = farClipPlane;
                Matrix4x4 m = Matrix4x4.zero;
                m.m00 = f / aspect;
                m.m11 = f;
                m.m22 = -(fa + n) / (fa - n);
                m.m23 = -2f * fa * n / (fa - n);
                m.m32 = -1f;
                return m;
            }
            set { customProjection = value; }
        }
        public void ResetProjectionMatrix() { customProjection = null; }
        public void ResetWorldToCameraMatrix() { }

        float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 local = new Vector3((2f * p.x / Screen.width - 1f) * TanHalf * aspect, (2f * p.y / Screen.height - 1f) * TanHalf, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.gray, ambientLight = Color.gray;
        public static float fogDensity = 0.01f, ambientIntensity = 1f, reflectionIntensity = 1f;
        public static Material skybox;
    }

    public class Skybox : Behaviour { }

    public static class GL
    {
        public static bool invertCulling;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static void Space(float pixels) { }
    }
}
