// Stands in for the Unity engine: plain holders for sound, particles, renderers, materials, lights and cameras.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Settable and 1 s unless changed here, unlike Unity, where length is read-only and comes
        /// from the audio data.
        /// </summary>
        public float length { get; set; } = 1f;
    }
    public class Sprite : Object { }
    public class Texture2D : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f, volume = 1f;
        float started = float.NaN;
        public bool isPlaying => clip != null && !float.IsNaN(started) && (loop || Time.time - started < clip.length);
        // The host's side: every clip played with PlayOneShot, in order.
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() => started = Time.time;
        public void Stop() => started = float.NaN;
        public void PlayOneShot(AudioClip oneShot) => oneShots.Add(oneShot);
    }

    public class ParticleSystem : Component
    {
        bool emissionEnabled = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name) { this.name = name; }
        public Material(Material source) : this(source.name)
        {
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public bool HasProperty(string property) => colors.ContainsKey(property) || floats.ContainsKey(property);
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.black;
        public void SetColor(string property, Color value) => colors[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
        public void SetFloat(string property, float value) => floats[property] = value;
    }

    public class Renderer : Component
    {
        bool ownsMaterial;
        public bool enabled = true;
        public Material sharedMaterial;

        // The renderer's own copy, made on first use, as Unity's is.
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                ownsMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }

        internal override void ResetInstance()
        {
            base.ResetInstance();
            ownsMaterial = false;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; }
    public class TrailRenderer : Renderer { public bool emitting = true; }

    public class Light : Behaviour { public float intensity = 1f; }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where it sets the named trigger parameter.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        // The host's side: whether the effect is playing.
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Ignores both arguments and advances nothing in this stub, unlike Unity, which steps the
        /// effect's simulation.
        /// </summary>
        public void Simulate(float stepDeltaTime, uint stepCount = 1) { }
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject { }

    public class FloatParameter
    {
        public float value;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter();
    }
}
