// Stand-in for the Unity engine: renderers, the camera, particles, immediate-mode GUI and audio. Nothing is
// drawn or heard: they hold their values; the camera converts between screen and world points.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;
        public Material material;

        /// <summary>
        /// A unit box scaled by the object's scale, not the size of the sprite or mesh as in Unity.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(Vector3.one, transform.lossyScale)); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c && c.enabled) return c;
                }
                return null;
            }
        }

        private float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        /// <summary>
        /// Always maps as an unrotated orthographic camera covering the whole screen: with
        /// orthographicSize 5 on a screen 600 pixels high, a point 60 pixels right of centre lands
        /// one unit right of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float remainingLifetime;
        }

        private bool playing;
        private readonly List<Particle> particles = new List<Particle>();

        public bool loop = true;
        public int maxParticles = 1000;
        public float startLifetime = 5f;
        public float gravityModifier;

        public bool isPlaying { get { return playing; } }

        /// <summary>
        /// Play emits nothing; the only particles are those given to SetParticles.
        /// </summary>
        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        public int GetParticles(Particle[] buffer)
        {
            int n = System.Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, n);
            return n;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size; i++) particles.Add(buffer[i]);
        }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class AudioSource : Behaviour
    {
        private float playedAt = -1f;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        /// <summary>True from Play until Stop, or until the clip's length has passed (unless it loops).</summary>
        public bool isPlaying
        {
            get
            {
                if (playedAt < 0 || clip == null) return false;
                return loop || Time.unscaledTime - playedAt < clip.length;
            }
        }

        public void Play() { playedAt = clip != null ? Time.unscaledTime : -1f; }

        public void Stop() { playedAt = -1f; }

        /// <summary>
        /// Pause acts as Stop here, so playback cannot resume; Unity keeps the position for
        /// UnPause.
        /// </summary>
        public void Pause() { playedAt = -1f; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>The last snapshot transitioned to.</summary>
        public static AudioMixerSnapshot current;

        public float lastTransitionTime;

        public void TransitionTo(float timeToReach)
        {
            current = this;
            lastTransitionTime = timeToReach;
        }
    }
}
