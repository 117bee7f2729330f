// Stand-in for the native tracking-target library: a small working replacement. It holds one current
// target (name, physical size in metres, a loaded picture, what training found, a generated QR code),
// finds feature points with a gradient detector, scores how evenly they cover the picture, renders QR
// codes with QRCoder, and saves a target as a small text file named after it.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using QRCoder;
using UnityEngine;

namespace Cyvitra
{
    public static class LibraryInterface
    {
        const int Grid = 8;
        const int Threshold = 32;
        const int ModulePixels = 8;

        static string targetName = "";
        static float widthMetres, heightMetres, qrSizeMetres;
        static int imageWidth, imageHeight;
        static byte[] imageRgb, heatmapRgb;
        static int featureCount = -1;
        static float score;
        static int qrModules, qrSide;
        static byte[] qrRgb;

        public static bool SetTargetName(string name)
        {
            targetName = name ?? "";
            return targetName.Length > 0;
        }

        public static bool SetImageSizePhysical(float width, float height)
        {
            widthMetres = width;
            heightMetres = height;
            return width > 0 && height > 0;
        }

        public static bool SetQRCodeSizePhysical(float size)
        {
            qrSizeMetres = size;
            return size > 0;
        }

        /// <summary>Decodes a png, jpg or bmp file; what an earlier training found is dropped.</summary>
        public static bool LoadImage(string path)
        {
            imageRgb = null;
            heatmapRgb = null;
            featureCount = -1;
            try
            {
                using (var bmp = new Bitmap(path))
                {
                    var bgra = Pixels.Read(bmp);
                    imageWidth = bmp.Width;
                    imageHeight = bmp.Height;
                    imageRgb = new byte[imageWidth * imageHeight * 3];
                    for (int i = 0; i < imageWidth * imageHeight; i++)
                    {
                        imageRgb[i * 3] = bgra[i * 4 + 2];
                        imageRgb[i * 3 + 1] = bgra[i * 4 + 1];
                        imageRgb[i * 3 + 2] = bgra[i * 4];
                    }
                }
                return true;
            }
            catch (Exception e) when (e is ArgumentException || e is IOException)
            {
                return false;
            }
        }

        public static bool IsImageLoaded() => imageRgb != null;

        /// <summary>
        /// A feature point is a pixel whose grey level changes strongly both across and down. The score is the
        /// share of the cells of an 8 x 8 grid that hold enough points; the heat map colours each cell by its
        /// density, from cold (blue) to hot (red).
        /// </summary>
        public static bool TrainImage()
        {
            if (imageRgb == null) return false;
            int w = imageWidth, h = imageHeight;
            var grey = new int[w * h];
            for (int i = 0; i < grey.Length; i++)
            {
                grey[i] = (imageRgb[i * 3] * 299 + imageRgb[i * 3 + 1] * 587 + imageRgb[i * 3 + 2] * 114) / 1000;
            }
            var cells = new int[Grid * Grid];
            featureCount = 0;
            for (int y = 1; y < h - 1; y++)
            {
                for (int x = 1; x < w - 1; x++)
                {
                    int gx = Math.Abs(grey[y * w + x + 1] - grey[y * w + x - 1]);
                    int gy = Math.Abs(grey[(y + 1) * w + x] - grey[(y - 1) * w + x]);
                    if (Math.Min(gx, gy) < Threshold) continue;
                    featureCount++;
                    cells[Cell(y, h) * Grid + Cell(x, w)]++;
                }
            }
            int enough = Math.Max(3, w * h / (Grid * Grid) / 500);
            int covered = 0, densest = 1;
            foreach (var n in cells)
            {
                if (n >= enough) covered++;
                densest = Math.Max(densest, n);
            }
            score = covered / (float)cells.Length;
            heatmapRgb = new byte[w * h * 3];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    var c = Heat(cells[Cell(y, h) * Grid + Cell(x, w)] / (float)densest);
                    int i = (y * w + x) * 3;
                    heatmapRgb[i] = c.r;
                    heatmapRgb[i + 1] = c.g;
                    heatmapRgb[i + 2] = c.b;
                }
            }
            return true;
        }

        static int Cell(int pixel, int size) => Math.Min(Grid - 1, pixel * Grid / size);

        /// <summary>Blue, cyan, green, yellow, red as t goes from 0 to 1.</summary>
        static Color32 Heat(float t)
        {
            float r = Mathf.Clamp01(t * 4 - 2), g = t < 0.75f ? Mathf.Clamp01(t * 4) : Mathf.Clamp01(4 - t * 4), b = Mathf.Clamp01(2 - t * 4);
            return new Color32((byte)(r * 255), (byte)(g * 255), (byte)(b * 255), 255);
        }

        public static void GetImageDimensions(bool heatmap, ref int width, ref int height)
        {
            width = imageWidth;
            height = imageHeight;
        }

        /// <summary>The picture or the heat map as RGB24, rows from the top.</summary>
        public static void GetImage(byte[] buffer, int length, bool heatmap)
        {
            var source = heatmap ? heatmapRgb : imageRgb;
            if (source != null) Array.Copy(source, buffer, Math.Min(Math.Min(length, buffer.Length), source.Length));
        }

        public static float GetImageTargetScore() => score;

        /// <summary>Encodes the target's name: black modules on white, with the quiet zone.</summary>
        public static bool GenerateQRCode()
        {
            qrRgb = null;
            if (targetName.Length == 0) return false;
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(targetName, QRCodeGenerator.ECCLevel.M))
            {
                var matrix = data.ModuleMatrix;
                qrModules = matrix.Count;
                qrSide = qrModules * ModulePixels;
                qrRgb = new byte[qrSide * qrSide * 3];
                for (int y = 0; y < qrSide; y++)
                {
                    for (int x = 0; x < qrSide; x++)
                    {
                        byte v = matrix[y / ModulePixels][x / ModulePixels] ? (byte)0 : (byte)255;
                        int i = (y * qrSide + x) * 3;
                        qrRgb[i] = qrRgb[i + 1] = qrRgb[i + 2] = v;
                    }
                }
            }
            return true;
        }

        public static void GetQRCodeImageDimensions(ref int width, ref int height)
        {
            width = height = qrRgb == null ? 0 : qrSide;
        }

        public static void GetQRCodeImage(byte[] buffer, int length)
        {
            if (qrRgb != null) Array.Copy(qrRgb, buffer, Math.Min(Math.Min(length, buffer.Length), qrRgb.Length));
        }

        public static bool SaveImage(string folder)
        {
            if (featureCount < 0) return false;
            return Write(folder, $"size {F(widthMetres)} x {F(heightMetres)} m\nimage {imageWidth} x {imageHeight} px\nscore {F(score)}\nfeature points {featureCount}\n");
        }

        public static bool SaveQRCode(string folder)
        {
            if (qrRgb == null) return false;
            return Write(folder, $"size {F(qrSizeMetres)} m\npayload {targetName}\nmodules {qrModules}\n");
        }

        static string F(float v) => v.ToString("0.####", CultureInfo.InvariantCulture);

        static bool Write(string folder, string body)
        {
            try
            {
                File.WriteAllText(Path.Combine(folder, targetName + ".txt"), "name " + targetName + "\n" + body);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }
    }
}
