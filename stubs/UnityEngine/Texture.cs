// Stand-in for the game engine's textures and sprites: Texture2D holds real pixels (row 0 at the bottom),
// decoded and encoded through System.Drawing. Sprite is blank art.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// Format, mip chain and linear flag are ignored, and pixels are always kept as float
        /// colours.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height) { }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        /// <summary>
        /// Coordinates outside the texture are clamped to its edge whatever wrapMode says. Unity
        /// repeats them when the wrap mode is Repeat.
        /// </summary>
        int Index(int x, int y) => Math.Min(Math.Max(y, 0), height - 1) * width + Math.Min(Math.Max(x, 0), width - 1);
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color c) => pixels[Index(x, y)] = c;
        /// <summary>
        /// Does nothing, since pixels are read straight from the array. In Unity, Apply uploads
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Decodes a png, jpg or bmp file's bytes; the texture takes the picture's size.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (var bmp = new Bitmap(new MemoryStream(data)))
                {
                    var argb = Pixels.Read(bmp);
                    Resize(bmp.Width, bmp.Height);
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int i = ((height - 1 - y) * width + x) * 4;
                            pixels[y * width + x] = new Color(argb[i + 2] / 255f, argb[i + 1] / 255f, argb[i] / 255f, argb[i + 3] / 255f);
                        }
                    }
                }
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            var argb = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    argb[i] = c.b;
                    argb[i + 1] = c.g;
                    argb[i + 2] = c.r;
                    argb[i + 3] = c.a;
                }
            }
            using (var bmp = Pixels.Write(argb, width, height))
            {
                var stream = new MemoryStream();
                bmp.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>RGB24 bytes, the first row at the bottom.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < pixels.Length && i * 3 + 2 < data.Length; i++)
            {
                pixels[i] = new Color(data[i * 3] / 255f, data[i * 3 + 1] / 255f, data[i * 3 + 2] / 255f);
            }
        }
    }

    public class Sprite : Object
    {
    }

    /// <summary>Bitmap pixels as BGRA bytes, rows from the top.</summary>
    internal static class Pixels
    {
        internal static byte[] Read(Bitmap bmp)
        {
            var rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
            var data = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var bytes = new byte[bmp.Width * bmp.Height * 4];
            for (int y = 0; y < bmp.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * bmp.Width * 4, bmp.Width * 4);
            }
            bmp.UnlockBits(data);
            return bytes;
        }

        internal static Bitmap Write(byte[] bgra, int width, int height)
        {
            var bmp = new Bitmap(Math.Max(width, 1), Math.Max(height, 1), PixelFormat.Format32bppArgb);
            var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(bgra, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
            }
            bmp.UnlockBits(data);
            return bmp;
        }
    }
}
