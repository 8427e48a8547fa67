// Stand-in for the Unity engine: cameras, canvases, renderers, materials, textures (PNG/JPEG through StbImage), particles.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum StereoTargetEyeMask { None, Left, Right, Both }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float fieldOfView = 60f;
        public StereoTargetEyeMask stereoTargetEye = StereoTargetEyeMask.Both;

        public static Camera main => (Camera)Engine.FindObjects(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var dir = new Vector3((pos.x / Screen.width * 2 - 1) * h * Screen.width / Screen.height, (pos.y / Screen.height * 2 - 1) * h, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset = Vector2.zero;
        public Vector2 mainTextureScale = Vector2.one;
        public Material() { }
        /// <summary>
        /// Only the colour, main texture, offset and scale are copied, and values set with SetFloat
        /// are not, while Unity copies all of the source material's properties.
        /// </summary>
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale; }
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    /// <summary>material gives this renderer its own copy of the shared material, as Unity does.</summary>
    public class Renderer : Component
    {
        private Material instance;
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        public Material material
        {
            get => instance ??= new Material(sharedMaterial);
            set => instance = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        internal byte[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Decodes PNG or JPEG data and takes its size; false when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = img.Width;
                height = img.Height;
                pixels = img.Data;
                return true;
            }
            catch (Exception)
            {
                // Unity also gives an 8 by 8 texture when decoding fails, but fills it with a
                // question-mark image, while here the pixels are left blank.
                width = height = 8;
                pixels = new byte[8 * 8 * 4];
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        /// <summary>
        /// Both arguments are ignored and child systems are not stopped here, while Unity stops
        /// children when withChildren is true and clears the live particles for
        /// StopEmittingAndClear.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
    }

    public class Rigidbody : Component
    {
        public bool freezeRotation;
    }
}
