// Stand-in for UnityEngine's scene components: Renderer family, MeshFilter, Camera, Collider/BoxCollider, AudioSource, GUITexture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        bool ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; ownMaterial = false; } }
        // Like Unity: the first access gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial && m_Material != null) { m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" }; ownMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownMaterial = true; }
        }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool ownMesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; ownMesh = false; } }
        // Like Unity: reading mesh gives this filter its own mesh (a new one when there is none).
        public Mesh mesh
        {
            get
            {
                if (!ownMesh)
                {
                    var m = new Mesh { name = m_Mesh != null ? m_Mesh.name + " Instance" : "" };
                    if (m_Mesh != null) { m.vertices = (Vector3[])m_Mesh.vertices.Clone(); m.uv = (Vector2[])m_Mesh.uv.Clone(); m.colors32 = (Color32[])m_Mesh.colors32.Clone(); m.triangles = (int[])m_Mesh.triangles.Clone(); m.RecalculateBounds(); }
                    m_Mesh = m; ownMesh = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; ownMesh = true; }
        }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] Rect m_PixelRect = new Rect(0, 0, Screen.width, Screen.height);

        public Rect pixelRect { get { return m_PixelRect; } set { m_PixelRect = value; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Size = Vector3.one;
        [SerializeField] Vector3 m_Center;
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        // World-space box: rotation ignored.
        internal override Bounds WorldBounds()
        {
            var s = transform.lossyScale;
            var c = transform.position + Vector3.Scale(m_Center, s);
            var size = Vector3.Scale(m_Size, s);
            return new Bounds(c, new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
        }
    }

    // Records what plays; there is no sound output here.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        bool playing;
        float startedAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying
        {
            get
            {
                if (!playing || !isActiveAndEnabled) return false;
                if (!m_Loop && m_Clip != null && m_Clip.length > 0 && Time.realtimeSinceStartup - startedAt >= m_Clip.length) playing = false;
                return playing;
            }
        }
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = m_Clip != null; startedAt = Time.realtimeSinceStartup;
        }
        public void Stop() { playing = false; }
        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() { playing = false; }
    }

    public sealed class GUITexture : Behaviour
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }
}
