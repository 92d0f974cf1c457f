// Stand-ins for Unity's built-in components the scripts use: Camera (perspective maths on the
// 1080x1920 screen), renderers and materials (nothing is drawn), Animator (keeps its parameters),
// AudioSource (records what it plays), ParticleSystem and Light (plain data).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
            Vector2 ndc = new Vector2(p.x / Screen.width * 2 - 1, p.y / Screen.height * 2 - 1);
            Vector3 dir = transform.rotation * new Vector3(ndc.x * TanHalf * aspect, ndc.y * TanHalf, 1);
            return new Ray(transform.position, dir);
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (orthographic) return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2 * Screen.width, (l.y / orthographicSize + 1) / 2 * Screen.height, l.z);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * TanHalf * aspect) + 1) / 2 * Screen.width, (l.y / (z * TanHalf) + 1) / 2 * Screen.height, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 ndc = new Vector2(p.x / Screen.width * 2 - 1, p.y / Screen.height * 2 - 1);
            Vector3 l = orthographic
                ? new Vector3(ndc.x * orthographicSize * aspect, ndc.y * orthographicSize, p.z)
                : new Vector3(ndc.x * TanHalf * aspect * p.z, ndc.y * TanHalf * p.z, p.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToViewportPoint(Vector3 world) { var s = WorldToScreenPoint(world); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, where Render draws the camera's view at once.
        /// </summary>
        public void Render() { }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here; in Unity it sets the depth buffer's bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active;
    }

    public class Renderer : Component
    {
        internal bool enabledValue = true;
        public bool enabled { get => enabledValue; set => enabledValue = value; }
        /// <summary>
        /// True whenever the renderer is enabled and its object active, unlike Unity, which asks
        /// whether any camera sees it.
        /// </summary>
        public bool isVisible => enabledValue && gameObject.activeInHierarchy;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [SerializeField] Material[] m_Materials = new Material[0];
        bool[] owned = new bool[0];
        public Material sharedMaterial { get => m_Materials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); owned = new bool[value.Length]; } }
        /// <summary>The renderer's own material: the first read makes an instance ("name (Instance)") of the shared one; a set material is used as it is.</summary>
        public Material material
        {
            get => materials.FirstOrDefault();
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; if (owned.Length != m_Materials.Length) Array.Resize(ref owned, m_Materials.Length); m_Materials[0] = value; owned[0] = true; }
        }
        public Material[] materials
        {
            get
            {
                if (owned.Length != m_Materials.Length) Array.Resize(ref owned, m_Materials.Length);
                for (int i = 0; i < m_Materials.Length; i++)
                    if (!owned[i] && m_Materials[i] != null) { m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" }; owned[i] = true; }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); owned = Enumerable.Repeat(true, value.Length).ToArray(); }
        }
        /// <summary>
        /// Centred on the transform's position and sized by its lossy scale, unlike Unity, which
        /// bounds the mesh as drawn in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        internal override void CloneFrom(Component source, Dictionary<Object, Object> map) => enabledValue = ((Renderer)source).enabledValue;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }
    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime, length;
        public bool IsName(string name) => state == name;
    }

    /// <summary>Keeps its parameters and the last state asked to play; no animation runs.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public bool applyRootMotion;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        /// <summary>
        /// A set trigger stays true until ResetTrigger or Rebind, since no transition here consumes
        /// it as Unity's would.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => state = stateName;
        public void CrossFade(string stateName, float duration, int layer = -1) => state = stateName;
        public void Stop() { }
        public void Rebind() { parameters.Clear(); state = ""; }
        /// <summary>
        /// Always reports normalizedTime and length 1, while Unity reports the state's real
        /// progress and length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state, normalizedTime = 1, length = 1 };
        internal override void CloneFrom(Component source, Dictionary<Object, Object> map) { foreach (var p in ((Animator)source).parameters) parameters[p.Key] = p.Value; }
    }

    /// <summary>Plays nothing aloud; records each clip it is asked to play (Played) and logs it ("sound: name").</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float vol = 1;
        /// <summary>Clamped to 0..1.</summary>
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch = 1, time;
        public bool mute, loop, playOnAwake = true;
        public readonly List<string> Played = new List<string>();
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true after the clip's length has passed, unlike Unity, where it turns
        /// false when the clip ends.
        /// </summary>
        public void Play() { if (clip != null) { Record(clip); isPlaying = true; } }
        void Record(AudioClip c) { Played.Add(c.name); if (!mute) Debug.Log("sound: " + c.name); }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1);
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Record(c); }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        /// <summary>
        /// Empty here; Unity creates a temporary source that plays the clip there.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
    }
    public class AudioListener : Behaviour
    {
        public static float volume = 1;
        public static bool pause;
    }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1, range = 10; public LightType type = LightType.Directional; }

    /// <summary>Emits nothing; keeps its settings and whether it plays.</summary>
    public class ParticleSystem : Component
    {
        public float startSize = 1, startLifetime = 5, startSpeed = 5, duration = 5, playbackSpeed = 1, startDelay, startRotation, emissionRate = 10;
        public Color startColor = Color.white;
        public bool loop = true, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public bool isPaused { get; private set; }
        /// <summary>
        /// Always 0 here, while Unity counts live particles.
        /// </summary>
        public int particleCount => 0;
        public SubEmittersModule subEmitters => new SubEmittersModule(this);
        public MainModule main => new MainModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);
        internal MinMaxCurve rotationZ;
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
        }
        public struct RotationOverLifetimeModule
        {
            readonly ParticleSystem owner;
            internal RotationOverLifetimeModule(ParticleSystem owner) { this.owner = owner; }
            /// <summary>
            /// Always true with the setter ignored, unlike Unity, where this switches the module.
            /// </summary>
            public bool enabled { get => true; set { } }
            public MinMaxCurve z { get => owner.rotationZ; set => owner.rotationZ = value; }
        }
        public void Play() => Play(true);
        public void Play(bool withChildren) { isPlaying = true; isPaused = false; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => isPlaying = false;
        public void Pause() { isPlaying = false; isPaused = true; }
        public void Clear() { }
        /// <summary>
        /// Emits nothing; Unity emits count particles at once.
        /// </summary>
        public void Emit(int count) { }
        /// <summary>
        /// Follows isPlaying only, while Unity's stays true as long as particles remain.
        /// </summary>
        public bool IsAlive() => isPlaying;

        public struct SubEmittersModule
        {
            readonly ParticleSystem owner;
            internal SubEmittersModule(ParticleSystem owner) { this.owner = owner; }
            /// <summary>
            /// True once any slot has been set, even to null, and setting it does nothing, unlike
            /// Unity, where it switches the module.
            /// </summary>
            public bool enabled { get => owner.subEmitters_.Count > 0; set { } }
            public ParticleSystem birth0 { get => owner.subEmitters_.ElementAtOrDefault(0); set => owner.SetSub(0, value); }
            public ParticleSystem birth1 { get => owner.subEmitters_.ElementAtOrDefault(1); set => owner.SetSub(1, value); }
            public ParticleSystem collision0 { get => owner.subEmitters_.ElementAtOrDefault(2); set => owner.SetSub(2, value); }
            public ParticleSystem death0 { get => owner.subEmitters_.ElementAtOrDefault(3); set => owner.SetSub(3, value); }
        }
        public struct MainModule
        {
            readonly ParticleSystem owner;
            internal MainModule(ParticleSystem owner) { this.owner = owner; }
            public float startSize { get => owner.startSize; set => owner.startSize = value; }
            public Color startColor { get => owner.startColor; set => owner.startColor = value; }
            public bool loop { get => owner.loop; set => owner.loop = value; }
        }
        internal readonly List<ParticleSystem> subEmitters_ = new List<ParticleSystem>();
        void SetSub(int i, ParticleSystem p) { while (subEmitters_.Count <= i) subEmitters_.Add(null); subEmitters_[i] = p; }
    }
}
