// Stand-in for Unity's Texture, Texture2D, Sprite and Material. Textures hold real pixels, rows
// counted from the bottom as in Unity; PNG and JPEG decoding hands on to ImageSharp.
using System;
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
        DXT1 = 10
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        public int width, height;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;
        internal Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        /// <summary>
        /// A block that runs past the texture's edge fails, as in Unity.
        /// </summary>
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, pixels, (y + row) * width + x, blockWidth);
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// u and v from 0 to 1 across the texture, between texel centres, clamped or repeated at the
        /// edges by wrapMode.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f;
            float fy = v * height - 0.5f;
            int x = (int)Math.Floor(fx);
            int y = (int)Math.Floor(fy);
            Color bottom = Lerp(Texel(x, y), Texel(x + 1, y), fx - x);
            Color top = Lerp(Texel(x, y + 1), Texel(x + 1, y + 1), fx - x);
            return Lerp(bottom, top, fy - y);
        }

        Color Texel(int x, int y)
        {
            bool clamp = wrapMode == TextureWrapMode.Clamp;
            x = clamp ? Math.Clamp(x, 0, width - 1) : (x % width + width) % width;
            y = clamp ? Math.Clamp(y, 0, height - 1) : (y % height + height) % height;
            return pixels[y * width + x];
        }

        static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// Nothing is uploaded to a graphics card here.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Takes the size and pixels of a PNG or JPEG; false when the bytes are not an image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (Image<Rgba32> image = Image.Load<Rgba32>(data))
                {
                    Read(image.Frames.RootFrame);
                }
                return true;
            }
            catch (ImageFormatException)
            {
                return false;
            }
        }

        internal void Read(ImageFrame<Rgba32> frame)
        {
            width = frame.Width;
            height = frame.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Rgba32 p = frame[x, height - 1 - y];
                    pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            }
        }

        internal Image<Rgba32> ToImage()
        {
            Image<Rgba32> image = new Image<Rgba32>(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    image[x, height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
                }
            }
            return image;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture };
        }
    }

    /// <summary>
    /// A material's properties by name; color is the "_Color" property, as in Unity.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return textures.TryGetValue(name, out value) ? value : null;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : default(Color);
        }

        /// <summary>
        /// There are no shaders here: each material has the one pass of Unity's forward renderer.
        /// </summary>
        public string GetPassName(int pass)
        {
            return "FORWARD";
        }
    }
}
