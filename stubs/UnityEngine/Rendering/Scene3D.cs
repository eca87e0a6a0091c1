// Stand-in for Unity's scene rendering components: Camera, Light, Material, Renderer, Collider, MeshCollider.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        public RenderTexture targetTexture { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        /// <summary>Viewport rect, normalized to the target (0..1).</summary>
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        /// <summary>The viewport in pixels of the target texture (or the screen).</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        /// <summary>No scene is drawn: the target is cleared to backgroundColor.</summary>
        public void Render()
        {
            var t = targetTexture;
            if (t == null) return;
            var c = backgroundColor;
            byte r = ToByte(c.r), g = ToByte(c.g), b = ToByte(c.b), a = ToByte(c.a);
            for (int i = 0; i < t.pixels.Length; i += 4)
            {
                t.pixels[i] = r; t.pixels[i + 1] = g; t.pixels[i + 2] = b; t.pixels[i + 3] = a;
            }
        }

        private static byte ToByte(float f) { return (byte)System.Math.Round(System.Math.Clamp(f, 0f, 1f) * 255f); }

        /// <summary>The first enabled camera tagged "MainCamera" in the loaded scenes.</summary>
        public static Camera main
        {
            get
            {
                foreach (var root in EngineHost.SceneRoots())
                    foreach (var cam in root.GetComponentsInChildren<Camera>())
                        if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Material : Object
    {
        // Unity makes materials from a Shader; the stand-in has none, so renderers start with a blank one.
        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
        }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = { new Material() };
        // Instance id of the renderer that owns m_Materials: a clone shares its original's until first use, then copies them (Unity's material instancing).
        private int m_MaterialsOwner;

        public Renderer() { m_MaterialsOwner = GetInstanceID(); }

        private Material[] Own()
        {
            if (m_MaterialsOwner != GetInstanceID())
            {
                var own = new Material[m_Materials.Length];
                for (int i = 0; i < own.Length; i++) own[i] = m_Materials[i] == null ? null : new Material(m_Materials[i]);
                m_Materials = own;
                m_MaterialsOwner = GetInstanceID();
            }
            return m_Materials;
        }

        /// <summary>The renderer's own (first) material.</summary>
        public Material material
        {
            get { var m = Own(); return m.Length > 0 ? m[0] : null; }
            set { if (Own().Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        /// <summary>A copy of the array; its materials are the renderer's own.</summary>
        public Material[] materials
        {
            get { return (Material[])Own().Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_MaterialsOwner = GetInstanceID(); }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshCollider : Collider
    {
    }
}
