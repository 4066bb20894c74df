// Stand-in for the Unity engine's built-in components and assets: Rigidbody, Collider, Physics,
// Animation, audio, particles, renderers, meshes, materials, textures, text assets and cameras.
// Plain: bodies move under gravity and forces, nothing collides, nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1f;
        Vector3 force;

        public void AddForce(Vector3 f) { force += f; }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += ((useGravity ? Physics.gravity : Vector3.zero) + force / mass) * dt;
                transform.position += velocity * dt;
            }
            force = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            // Only each collider's transform position is tested against the radius, so its size
            // and shape are ignored; Unity tests the collider's actual shape against the sphere.
            return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && Vector3.Distance(c.transform.position, position) <= radius)
                .ToArray();
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public int layer;
        public float weight, speed = 1f, time;
        public WrapMode wrapMode;
        public bool enabled;
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return time / length; } set { time = value * length; } }
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip;

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.Add(new AnimationState { name = newName, clip = clip });
            if (this.clip == null) this.clip = clip;
        }

        public bool isPlaying { get { return states.Any(s => s.enabled); } }

        public bool Play() { return Play(clip.name); }
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var o in states.Where(o => o.layer == s.layer && o != s)) o.enabled = false;
            if (!s.enabled) s.time = 0;
            s.enabled = true;
            s.weight = 1f;
            return true;
        }

        /// <summary>
        /// Switches at once with no blend in this stub, whereas Unity fades the named state in and
        /// the others out over fadeLength seconds.
        /// </summary>
        public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { var s = this[name]; s.enabled = false; s.time = 0; }
        public void Rewind() { foreach (var s in states) s.time = 0; }

        internal void Tick(float dt)
        {
            foreach (var s in states.Where(s => s.enabled))
            {
                s.time += dt * s.speed;
                if (s.time >= s.length && (s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once)) { s.enabled = false; s.time = 0; }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time;
        public bool loop;
        bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; time = 0; }
        public void Stop() { playing = false; }

        internal void Tick(float dt)
        {
            if (!playing || clip == null) return;
            time += dt * pitch;
            if (time >= clip.length && !loop) playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;
        public bool enableEmission = true;
        public int particleCount;
        public void Emit(int count) { particleCount += count; }
    }

    public class ParticleEmitter : Component
    {
        public float minEmission, maxEmission;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// Returns the shared material itself in this stub, so a change reaches every renderer
        /// using it; Unity's renderer.material instead makes and assigns a copy on first access.
        /// </summary>
        public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material()); } set { sharedMaterial = value; } }
        public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Color color = Color.white;
        public readonly Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { matrices[propertyName] = matrix; }
    }

    public static class Shader
    {
        public static void WarmupAllShaders() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        public static Camera current;
        public static Camera main { get { return Host.Active().Where(g => g.tag == "MainCamera").Select(g => g.camera).FirstOrDefault(c => c != null); } }

        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5f;
        /// <summary>
        /// This is the plain inverse of the camera's transform, so +Z stays forward; Unity's
        /// worldToCameraMatrix flips Z, so its camera looks down negative Z.
        /// </summary>
        public Matrix4x4 worldToCameraMatrix { get { return transform.localToWorldMatrix.inverse; } }

        /// <summary>One unit a pixel, measured in the camera's own axes from the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return Quaternion.Inverse(transform.rotation) * (position - transform.position); }
    }
}
