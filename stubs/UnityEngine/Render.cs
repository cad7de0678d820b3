// Stand-in for the Unity engine's rendering side and UI, with no renderer: cameras fill their
// target with the background colour and pass it through their image effects, textures hold pixels,
// and the visual components keep the values the scripts set.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
        internal Color[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGB24, bool mipChain = false) : base(width, height) { }

        /// <summary>Copies the rectangle of the active RenderTexture to x, y. With none active, the screen
        /// can't be read outside the frame's drawing, where the scripts call it: nothing is copied.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            if (from == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < from.width && sy < from.height && dx < width && dy < height)
                        pixels[dy * width + dx] = from.pixels[sy * from.width + sx];
                }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    foreach (var v in new[] { c.r, c.g, c.b }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(v) * 255));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var head = new byte[13];
            BigEndian(head, 0, (uint)width);
            BigEndian(head, 4, (uint)height);
            head[8] = 8;
            head[9] = 2;
            Chunk(png, "IHDR", head);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i));
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b);
        }
    }

    public static class Graphics
    {
        /// <summary>Copies the pixels; no shader runs.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat = null)
        {
            // A null dest, which Unity draws to the screen, copies nothing here.
            if (dest != null) Array.Copy(source.pixels, dest.pixels, Math.Min(source.pixels.Length, dest.pixels.Length));
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader, even for a name no shader has, where Unity gives null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Material(Shader shader) { this.shader = shader; }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors[name];
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public static class Resources
    {
        /// <summary>The art is not in the sources: a blank placeholder texture of that name.</summary>
        public static T Load<T>(string path) where T : Object => new Texture2D(1, 1) { name = path } as T;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public bool allowHDR = true;
        public Color backgroundColor = Color.black;
        public float orthographicSize = 5;

        public static Camera main => Host.behaviours.OfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera" && c.gameObject.activeInHierarchy);

        /// <summary>Fills the target with the background, then passes it through the enabled image effects.</summary>
        public void Render()
        {
            // Without a target texture, the result lands in a new texture that nothing keeps,
            // where Unity would draw to the screen.
            var target = targetTexture ?? new RenderTexture(Screen.width, Screen.height, 24);
            var frame = new RenderTexture(target.width, target.height, 24);
            Array.Fill(frame.pixels, backgroundColor);
            foreach (var effect in gameObject.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToArray())
                if (effect.GetType().GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)
                {
                    var next = new RenderTexture(target.width, target.height, 24);
                    Host.Send(effect, "OnRenderImage", frame, next);
                    frame = next;
                }
            Graphics.Blit(frame, target);
        }

        /// <summary>Orthographic: the ray starts on the camera's plane and runs along its view.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float h = orthographicSize * 2, w = h * Screen.width / Screen.height;
            var r = transform.rotation;
            var o = transform.position + r * Vector3.right * ((p.x / Screen.width - 0.5f) * w) + r * Vector3.up * ((p.y / Screen.height - 0.5f) * h);
            return new Ray(o, transform.forward);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Empty: no normals are computed or stored, unlike Unity.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field, so reading it gives the shared material itself, where Unity's getter
        /// gives the renderer its own copy.
        /// </summary>
        public Material material = new Material(null);
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float startWidth, endWidth;
        /// <summary>
        /// Read-only here, unlike Unity, where setting it resizes the positions.
        /// </summary>
        public int positionCount => positions.Length;
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;
        MinMaxCurve rate = new MinMaxCurve(10);
        float radius = 1;

        public EmissionModule emission => new EmissionModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };

        // The modules act on their system.
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
            public MinMaxCurve rate { get => system.rate; set => system.rate = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public float radius { get => system.radius; set => system.radius = value; }
        }

        public struct MinMaxCurve
        {
            public float constant, constantMax;
            public MinMaxCurve(float constant) { this.constant = constantMax = constant; }
        }
    }

    public class Light : Behaviour
    {
        public float range = 10;
    }

    public class Projector : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class AudioSource : Behaviour { }

    public class AnimationClip : Object
    {
        public float length;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class Animator : Behaviour
    {
        /// <summary>Set by the host: the length of the current clip.</summary>
        public float clipLength = 1;
        /// <summary>The triggers set, in order.</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>
        /// Always one clip of clipLength whatever the layer, and SetTrigger only records names, so
        /// no animation state ever changes.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = new AnimationClip { length = clipLength } } };
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}
