// Stand-in for the Unity engine's rendering and animation types (Texture2D, RenderTexture, Sprite,
// Camera, SpriteRenderer, Animator, StateMachineBehaviour): nothing is drawn. Textures hold pixels; a
// camera renders its background colour into its target; an Animator keeps its parameters and plays
// nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// format and mipChain are ignored and every texture keeps full Color pixels. An RGB24
        /// texture therefore keeps whatever alpha is set, where Unity's would give 1.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }

        /// <summary>Copies pixels from RenderTexture.active, or from the blank screen when none is active.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    SetPixel(destX + x, destY + y, src != null ? src.pixels.GetPixel((int)source.x + x, (int)source.y + y) : new Color(0, 0, 0, 1));
        }
    }

    public class RenderTexture : Texture
    {
        internal readonly Texture2D pixels;
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Texture2D(width, height);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Only the texture is kept, and rect, pivot, pixelsPerUnit and the rest are ignored,
        /// unlike Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite { texture = texture };
        }
    }

    public class AudioClip : Object { }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float orthographicSize { get; set; } = 5f;

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        /// <summary>Nothing is drawn: a solid-colour camera fills its target with its background colour.</summary>
        public void Render()
        {
            if (targetTexture == null || clearFlags != CameraClearFlags.SolidColor) return;
            for (int y = 0; y < targetTexture.height; y++)
                for (int x = 0; x < targetTexture.width; x++)
                    targetTexture.pixels.SetPixel(x, y, backgroundColor);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private readonly HashSet<int> triggers = new HashSet<int>();

        public float speed { get; set; } = 1f;

        /// <summary>
        /// This is a simple string hash, not Unity's, so ids made here match only other ids made by
        /// this stub.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 23; foreach (char c in name) h = h * 31 + c; return h; } }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { triggers.Add(id); }


        /// <summary>
        /// This always returns a default state with length 0, since nothing plays, whereas Unity
        /// reports the current state of that layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    /// <summary>Attached to an animator state; the host calls OnStateEnter and OnStateExit as a state is entered and left.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
