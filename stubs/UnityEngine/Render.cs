// Stand-in for Unity's camera, renderers, materials, shaders and textures (PNG through BigGustave,
// the webcam from the PNG named by WEBCAM_IMAGE); not the game's code. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    /// <summary>
    /// 15: Fixed at 60 and read-only here; in Unity, fieldOfView can be set.
    /// </summary>
    public class Camera : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.3f;
        public float fieldOfView => 60f;

        public static Camera main => Host.components.OfType<Camera>()
            .FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>(0.5, 0.5) is the centre of the view, along the camera's forward.</summary>
        public Ray ViewportPointToRay(Vector3 pos)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            var dir = transform.forward + transform.right * ((pos.x - 0.5f) * 2f * h * aspect) + transform.up * ((pos.y - 0.5f) * 2f * h);
            // The ray starts at the camera's position and ignores nearClipPlane, unlike Unity,
            // whose ray starts on the near plane.
            return new Ray(transform.position, dir);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, whatever the name; Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "";
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTexture = source.mainTexture;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            keywords.UnionWith(source.keywords);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        /// <summary>
        /// Only colours set on this material count here, while Unity asks the shader for its
        /// properties.
        /// </summary>
        public bool HasProperty(string name) => colors.ContainsKey(name);
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.black;
        public void SetColor(string name, Color value) => colors[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        readonly HashSet<Material> owned = new HashSet<Material>();

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        /// <summary>As in Unity, reading gives this renderer its own copy of each shared material.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                    if (_materials[i] != null && !owned.Contains(_materials[i]))
                    {
                        var copy = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                        owned.Add(copy);
                        _materials[i] = copy;
                    }
                return (Material[])_materials.Clone();
            }
            set => _materials = (Material[])value.Clone();
        }

        public Material material
        {
            // Reading material goes through materials, so every slot gets its own copy, while
            // Unity instantiates only the first.
            get => materials.FirstOrDefault();
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum FilterMode { Point, Bilinear }
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class RenderTexture : Texture { }

    // The renderer: compiles, does nothing.
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// Coordinates out of range throw or read from another row here; Unity clamps or repeats
        /// them according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void Apply() { }

        /// <summary>Row 0 is the bottom, as in Unity; PNG rows run top down.</summary>
        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, height - 1 - y);
                }
            using var ms = new MemoryStream();
            builder.Save(ms);
            return ms.ToArray();
        }

        public bool LoadImage(byte[] data)
        {
            var png = Png.Open(data);
            width = png.Width;
            height = png.Height;
            pixels = ReadPixels(png);
            // Only PNG is read, and true comes back whenever Png.Open returns; Unity also loads
            // JPG and returns false for data it cannot load.
            return true;
        }

        internal static Color[] ReadPixels(Png png)
        {
            var result = new Color[png.Width * png.Height];
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    var p = png.GetPixel(x, png.Height - 1 - y);
                    result[y * png.Width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            return result;
        }

        static byte Byte(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);
    }

    /// <summary>The webcam: its frame is the PNG named by the setting WEBCAM_IMAGE.</summary>
    public class WebCamTexture : Texture
    {
        Color[] frame;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            var path = Environment.GetEnvironmentVariable("WEBCAM_IMAGE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Could not start the webcam: no camera.");
                return;
            }
            var png = Png.Open(File.ReadAllBytes(path));
            width = png.Width;
            height = png.Height;
            frame = Texture2D.ReadPixels(png);
            name = "Webcam";
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = frame[(y + j) * width + x + i];
            return result;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored; Unity cuts the sprite from rect and places it by pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }
}
