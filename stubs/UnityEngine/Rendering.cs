// Stand-in for the rendering, animation and sound pieces the game touches, without drawing or
// playing anything: MeshRenderer and Material, Camera, Animator, ParticleSystem, AudioSource and
// Gizmos (whose calls do nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source._colors) _colors[kv.Key] = kv.Value;
            foreach (var kv in source._textures) _textures[kv.Key] = kv.Value;
        }

        public void SetColor(string property, Color value) { _colors[property] = value; }
        public Color GetColor(string property) { return _colors.TryGetValue(property, out var c) ? c : Color.white; }
        public void SetTexture(string property, Texture value) { _textures[property] = value; }
    }

    public class Renderer : Component, ICopiedComponent
    {
        /// <summary>Local size and centre of the mesh, which the prefab gives.</summary>
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;
        public int materialCount = 1;
        Material[] _materials;

        public Bounds bounds { get { return BoxCollider.WorldBounds(transform, center, size); } }

        /// <summary>This renderer's own material copies, as Unity makes on first access.</summary>
        public Material[] materials
        {
            get
            {
                // First access makes blank materials named after the object. Unity copies the
                // renderer's shared materials, with their colours and textures.
                if (_materials == null)
                {
                    _materials = new Material[materialCount];
                    for (int i = 0; i < materialCount; i++) _materials[i] = new Material { name = name + " (Instance)" };
                }
                return _materials;
            }
        }

        public Material material { get { return materials[0]; } }

        void ICopiedComponent.OnCopied()
        {
            if (_materials == null) return;
            var copies = new Material[_materials.Length];
            for (int i = 0; i < copies.Length; i++) copies[i] = new Material(_materials[i]);
            _materials = copies;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var root in Engine.Roots)
                    foreach (var t in root.transform.Walk())
                    {
                        var cam = t.gameObject.GetComponent<Camera>();
                        if (cam != null && cam.enabled && t.gameObject.tag == "MainCamera" && t.gameObject.activeInHierarchy) return cam;
                    }
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out var v) && v; }

        /// <summary>Back to the default state: every parameter at its default.</summary>
        public void Rebind() { _bools.Clear(); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>Seconds since the system was last started.</summary>
        public float time;

        /// <summary>
        /// Nothing in the stub advances time after Play resets it. Unity advances it while the
        /// system plays.
        /// </summary>
        public void Play() { isPlaying = true; time = 0f; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, even for a non-looping clip that has run out, unlike
        /// Unity.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
