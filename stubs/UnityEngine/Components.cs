// Stand-in for Unity's engine: rendering, particle, animation, camera, canvas and audio-source components that keep their state and output nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class SortingLayer
    {
        static readonly List<string> s_names = new List<string> { "Default" };
        public static int NameToID(string name)
        {
            if (!s_names.Contains(name)) s_names.Add(name);
            return s_names.IndexOf(name);
        }
        internal static string IDToName(int id) { return id >= 0 && id < s_names.Count ? s_names[id] : "Default"; }
    }

    public struct LayerMask
    {
        static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) { return s_names.IndexOf(layerName); }
    }

    public class Renderer : Component
    {
        Material m_material;
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }
        public Material material
        {
            get { if (m_material == null) m_material = sharedMaterial == null ? new Material() : new Material(sharedMaterial); return m_material; }
            set { m_material = value; sharedMaterial = value; }
        }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float velocityScale { get; set; }
        public float lengthScale { get; set; } = 2f;
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        bool m_playing, m_paused;
        internal float m_arc = 360f, m_radius = 1f, m_rate = 10f;
        internal bool m_emissionEnabled = true;

        public bool isPlaying { get { return m_playing && !m_paused; } }
        public bool isPaused { get { return m_paused; } }
        public bool isStopped { get { return !m_playing; } }
        public int particleCount { get { return 0; } }
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float time { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startSpeed { get; set; } = 5f;
        public float emissionRate { get { return m_rate; } set { m_rate = value; } }
        public bool enableEmission { get { return m_emissionEnabled; } set { m_emissionEnabled = value; } }

        IEnumerable<ParticleSystem> Tree(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) { p.m_playing = true; p.m_paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) { p.m_playing = false; p.m_paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) p.m_paused = true; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public bool IsAlive() { return m_playing; }

        public ShapeModule shape { get { return new ShapeModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_ps;
            internal ShapeModule(ParticleSystem ps) { m_ps = ps; }
            public float arc { get { return m_ps.m_arc; } set { m_ps.m_arc = value; } }
            public float radius { get { return m_ps.m_radius; } set { m_ps.m_radius = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_emissionEnabled; } set { m_ps.m_emissionEnabled = value; } }
            public MinMaxCurve rate { get { return new MinMaxCurve(m_ps.m_rate); } set { m_ps.m_rate = value.constant; } }
            public MinMaxCurve rateOverTime { get { return rate; } set { rate = value; } }
        }
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public float normalizedTime { get; internal set; }
        public float length { get { return 0f; } }
        public bool IsName(string name) { return m_name == name; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = "";
        // the events at the end of its default state's clip (a prefab line "Animator Event ..."): no clip plays here, so it ends at once
        internal string[] m_clipEndEvents;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name) { m_params[name] = true; }
        public void ResetTrigger(string name) { m_params.Remove(name); }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public bool GetBool(string name) { object v; return m_params.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { m_params[name] = value; }
        public float GetFloat(string name) { object v; return m_params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetInteger(string name, int value) { m_params[name] = value; }
        public int GetInteger(string name) { object v; return m_params.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { m_state = stateName; }
        public void Rebind() { m_params.Clear(); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = m_state, normalizedTime = 1f }; }
        public static int StringToHash(string name) { return name.GetHashCode(); }
        void OnEnable()
        {
            if (m_clipEndEvents != null) foreach (string e in m_clipEndEvents) SendMessage(e, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; }
        public float depth { get; set; }
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            return transform.position + new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 d = p - transform.position;
            return new Vector3(d.x / unit + Screen.width / 2f, d.y / unit + Screen.height / 2f, d.z);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
        public int sortingOrder { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Canvas rootCanvas
        {
            get { Canvas[] all = GetComponentsInParent<Canvas>(); return all.Length == 0 ? this : all[all.Length - 1]; }
        }
    }

    public class CanvasRenderer : Component
    {
        float m_alpha = 1f;
        public void SetAlpha(float alpha) { m_alpha = alpha; }
        public float GetAlpha() { return m_alpha; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_playing;
        float m_start;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }
        public float time { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying
        {
            get { return m_playing && clip != null && (loop || Time.unscaledTime < m_start + clip.length); }
        }
        public void Play() { m_playing = true; m_start = Time.unscaledTime; }
        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void UnPause() { m_playing = true; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }
}
