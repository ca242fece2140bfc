// Stand-in for the Unity engine (Renderer, SpriteRenderer, MeshRenderer, Mesh, MeshFilter,
// ParticleSystem, Camera, Collider2D, Gizmos, LayerMask): nothing is drawn, emitted or collided.
// Renderers, meshes and mesh filters keep what they are told; a particle system plays (on Play,
// or when first seen active as Unity's "play on awake" does) for its duration, 1 s for a
// placeholder; the camera maps screen to world as the identity and world to viewport by the
// screen size.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material sharedMaterial;
        [NonSerialized] private bool ownMaterial;

        /// <summary>This renderer's own material: a copy of the shared one made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    Material copy = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    copy.name = (sharedMaterial == null ? "Default-Material" : sharedMaterial.name) + " (Instance)";
                    sharedMaterial = copy;
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        public Material[] materials { get { return new Material[] { material }; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private int[] triangleArray = new int[0];

        /// <summary>A copy of the vertices in and out, as Unity gives.</summary>
        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = (int[])value.Clone(); } }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Collider2D : Behaviour { }

    public class ParticleSystem : Component
    {
        private float durationValue = 1f;
        private MinMaxCurve rate = 10f;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startedAt;
        [NonSerialized] private bool awaitingAutoPlay = true;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying
        {
            get
            {
                if (gameObject == null || !gameObject.activeInHierarchy)
                {
                    playing = false;
                    awaitingAutoPlay = true;
                    return false;
                }
                if (awaitingAutoPlay) Begin();
                if (playing && Time.time - startedAt >= durationValue) playing = false;
                return playing;
            }
        }

        /// <summary>Plays this system and those below it, from the start.</summary>
        public void Play()
        {
            if (gameObject == null) { Begin(); return; }
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true)) ps.Begin();
        }

        private void Begin()
        {
            awaitingAutoPlay = false;
            playing = true;
            startedAt = Time.time;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            /// <summary>Seconds one cycle of the system lasts.</summary>
            public float duration { get { return system.durationValue; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get { return system.rate; } set { system.rate = value; } }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public class Camera : Behaviour
    {
        private static Camera fallback;

        /// <summary>The enabled camera tagged MainCamera; without one in the scene, a camera kept outside it.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                if (fallback == null)
                {
                    GameObject go = new GameObject("Main Camera", true, false);
                    go.tag = "MainCamera";
                    fallback = (Camera)Runtime.AddComponent(go, typeof(Camera), false);
                }
                return fallback;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public struct LayerMask
    {
        /// <summary>The index of one of Unity's built-in layers, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }
}
