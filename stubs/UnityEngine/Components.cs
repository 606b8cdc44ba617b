// Stand-in for the Unity engine's built-in components and assets: renderers, text, canvas, camera,
// particles, 2D physics parts and the audio source. Fields hold values; nothing is drawn and no
// physics runs. The audio source is the speaker's stand-in: it prints the clip it plays.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
        public string sortingLayerName = "Default";
        public int sortingOrder;

        [NonSerialized]
        private bool ownMaterial;

        // The first use gives this renderer a copy of its shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial) sharedMaterial = new Material { color = sharedMaterial.color };
                ownMaterial = true;
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
        public Vector2 size = Vector2.one;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    // Orthographic, size 5, on a 720x1280 screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>
        /// The screen is fixed at 720x1280 and the camera's rotation is ignored, unlike Unity,
        /// which uses the real screen and the full camera transform. For example, screen point
        /// (360, 640) gives 0 on both axes and lands on the camera's own x and y.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfWidth = orthographicSize * 720 / 1280;
            return transform.position + new Vector3((position.x / 720 * 2 - 1) * halfWidth, (position.y / 1280 * 2 - 1) * orthographicSize, position.z);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
    }

    public class ConstantForce2D : Behaviour
    {
        public Vector2 relativeForce;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool mute;
        public int priority = 128;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[sound] " + (clip == null ? "(no clip)" : clip.name) + (mute ? " (muted)" : ""));
        }

        public void Stop() => isPlaying = false;
    }
}
