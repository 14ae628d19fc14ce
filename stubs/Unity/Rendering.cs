// Stand-in for Unity's camera, renderers, audio and 2D physics: they hold their values and compute positions and hits; nothing is drawn or played.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;

        /// <summary>
        /// The active camera tagged "MainCamera".
        /// </summary>
        public static Camera main => StandIn.objects.Where(o => o && o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.isActiveAndEnabled);

        float halfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / halfWidth + 1) * 0.5f * Screen.width, (local.y / orthographicSize + 1) * 0.5f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3((position.x / Screen.width * 2 - 1) * halfWidth, (position.y / Screen.height * 2 - 1) * orthographicSize, 0);
            return new Ray(transform.position + transform.rotation * local, transform.rotation * Vector3.forward);
        }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public partial class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public partial class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] positions = new Vector3[0];
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];

        public void SetPositions(Vector3[] newPositions) => Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
    }

    public partial class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public bool applyShapeToPosition { get; set; }
        }

        public void Emit(int count) { }
        public void Emit(EmitParams emitParams, int count) { }
    }

    public partial class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public partial class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>
    /// Starting a clip prints a line that names it; isPlaying stays true for the clip's length
    /// (until Stop when it loops).
    /// </summary>
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        float playingUntil = -1;

        public bool isPlaying => Time.time < playingUntil;

        public void Play()
        {
            if (clip == null) return;
            Console.WriteLine("sound: " + clip.name);
            playingUntil = loop ? float.PositiveInfinity : Time.time + clip.length;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("sound: " + oneShot.name);
            playingUntil = Math.Max(playingUntil, Time.time + oneShot.length);
        }

        public void Stop() => playingUntil = -1;
    }

    public partial class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool OverlapPoint(Vector2 point)
        {
            var scale = transform.lossyScale;
            return Vector2.Distance(point, transform.TransformPoint(offset)) <= radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The nearest active collider whose shape holds the point where the ray crosses the
        /// collider's plane.
        /// </summary>
        public static RaycastHit2D GetRayIntersection(Ray ray)
        {
            var best = new RaycastHit2D();
            var bestDistance = float.PositiveInfinity;
            foreach (var collider in StandIn.objects.Where(o => o && o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()))
            {
                if (!collider.enabled || Math.Abs(ray.direction.z) < 1e-6f) continue;
                var distance = (collider.transform.position.z - ray.origin.z) / ray.direction.z;
                var point = ray.GetPoint(distance);
                if (distance >= 0 && distance < bestDistance && collider.OverlapPoint(point))
                {
                    bestDistance = distance;
                    best = new RaycastHit2D { collider = collider };
                }
            }
            return best;
        }
    }
}
