// Stand-in for the Unity engine: Texture, Texture2D (pixels kept in memory, image coding handed on to
// StbImageSharp and StbImageWriteSharp), Sprite and WWW (a real HTTP GET).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { Reinitialize(width, height); }

        public bool Reinitialize(int w, int h)
        {
            width = w; height = h;
            pixels = new Color[w * h];
            return true;
        }
        public bool Resize(int w, int h) { return Reinitialize(w, h); }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        /// <summary>
        /// Does nothing in this stub, because pixels live only in memory; in Unity, Apply uploads
        /// the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Unity keeps the bottom row first; image files keep the top row first.
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Reinitialize(img.Width, img.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
                }
            return true;
        }

        byte[] Rgba()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255);
                    data[i + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255);
                    data[i + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255);
                    data[i + 3] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255);
                }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(Rgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(Rgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                Vector3 center = new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // pivot is given relative to the rect (0..1), as Unity takes it; kept in pixels
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> download;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            download = client.GetByteArrayAsync(url);
        }

        public override bool keepWaiting { get { return !download.IsCompleted; } }
        public string error
        {
            get
            {
                if (!download.IsCompleted) return null;
                if (download.IsFaulted) return download.Exception.GetBaseException().Message;
                if (download.IsCanceled) return "Request timeout";
                return null;
            }
        }
        public byte[] bytes { get { return download.IsCompleted && !download.IsFaulted && !download.IsCanceled ? download.Result : new byte[0]; } }
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }
    }
}
