// Stand-in for Unity's assets: Resources (files under Resources/), textures, sprites, materials, audio and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public static class Resources
    {
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, Object> handedIn = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        // The host hands in a layout prefab (or any asset) that no file holds, as a scene's objects are.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) Player.MakeAsset(go);
            handedIn[path] = asset;
        }

        internal static void Clear()
        {
            loaded.Clear();
            handedIn.Clear();
        }

        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            if (handedIn.TryGetValue(path, out Object given)) return given as T;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            return file == null ? null : LoadFile<T>(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(LoadFile<T>).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Does nothing and leaves the asset in the load cache, unlike Unity, which unloads the
        /// asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        // Every live object of the type: the scenes' objects and their components, and the assets loaded or made.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Player.Live().SelectMany(go => go.components.Prepend<Object>(go)).Concat(Player.assets).OfType<T>().ToArray();
        }

        static T LoadFile<T>(string file) where T : Object
        {
            string key = file + "|" + (typeof(T) == typeof(Sprite) ? "sprite" : "asset");
            if (!loaded.TryGetValue(key, out Object asset))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                switch (Path.GetExtension(file))
                {
                    case ".png":
                    case ".jpg":
                        Texture2D tex = new Texture2D(2, 2);
                        tex.LoadImage(File.ReadAllBytes(file));
                        tex.name = name;
                        asset = typeof(T) == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                        break;
                    case ".wav":
                        asset = AudioClip.FromWav(File.ReadAllBytes(file));
                        break;
                    case ".mat":
                        // The file's contents are ignored and the Material has no texture, while
                        // Unity loads the saved material with its shader and properties.
                        asset = new Material();
                        break;
                    case ".prefab":
                        GameObject go = new GameObject(name);
                        Player.MakeAsset(go);
                        asset = go;
                        break;
                    default:
                        return null;
                }
                asset.name = name;
                loaded[key] = asset;
            }
            return asset as T;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    // Pixels run from the bottom row up, as in Unity.
    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipChain arguments are ignored and pixels are always kept as Color32,
        /// whereas Unity creates the texture in the requested format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, pixels.Length); }
        /// <summary>
        /// Does nothing here because the pixels live only in the array; in Unity, Apply uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // The stand-in screen has nothing drawn on it: the read area comes out black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, new Color(0, 0, 0, 1));
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(img.Width, img.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return true;
        }

        byte[] TopDown()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            return data;
        }

        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// The pivot argument is dropped here, while Unity stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    /// <summary>
    /// Holds only a length and no sample data, unlike Unity's clip.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        // Length from a PCM WAV file's fmt and data chunks.
        internal static AudioClip FromWav(byte[] wav)
        {
            int rate = 0, channels = 1, bits = 8, dataSize = 0;
            for (int i = 12; i + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                int size = BitConverter.ToInt32(wav, i + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, i + 10);
                    rate = BitConverter.ToInt32(wav, i + 12);
                    bits = BitConverter.ToInt16(wav, i + 22);
                }
                else if (id == "data")
                {
                    dataSize = size;
                }
                i += 8 + size + (size & 1);
            }
            return new AudioClip { length = rate == 0 ? 0 : dataSize / (float)(rate * channels * bits / 8) };
        }
    }

    // Plays nothing aloud; isPlaying follows game time over the clip's length.
    public class AudioSource : Behaviour
    {
        float startTime = -1;
        bool stopped = true;

        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public bool isPlaying
        {
            get { return !stopped && clip != null && Time.time >= startTime && (loop || Time.time < startTime + clip.length); }
        }

        public void Play() { PlayDelayed(0); }

        public void PlayDelayed(float delay)
        {
            startTime = Time.time + delay;
            stopped = false;
        }

        public void Stop() { stopped = true; }
    }

    // file:// reads the file; http and https fetch for real. UNITY_WWW_HOST (such as http://127.0.0.1:8080)
    // points web requests at a server on this machine.
    public class WWW
    {
        Task<byte[]> task;
        long received, total;

        public WWW(string url)
        {
            if (url.StartsWith("file://"))
            {
                string path = url.Substring(7);
                while (path.StartsWith("//")) path = path.Substring(1);
                task = Task.FromResult(File.Exists(path) ? File.ReadAllBytes(path) : null);
                if (task.Result == null) Debug.LogError("WWW: file not found: " + path);
            }
            else
            {
                task = Fetch(Redirect(url));
            }
        }

        static string Redirect(string url)
        {
            string host = Environment.GetEnvironmentVariable("UNITY_WWW_HOST");
            if (string.IsNullOrEmpty(host)) return url;
            Uri u = new Uri(url);
            return host.TrimEnd('/') + u.PathAndQuery;
        }

        async Task<byte[]> Fetch(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    total = response.Content.Headers.ContentLength ?? 0;
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = await response.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[81920];
                        int n;
                        while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, n);
                            received += n;
                        }
                    }
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1 : total > 0 ? received / (float)total : 0; } }
        public byte[] bytes { get { return isDone ? task.Result ?? new byte[0] : new byte[0]; } }

        // Each read makes a new texture, as in Unity.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        // Lets go of the downloaded data.
        public void Dispose() { task = Task.FromResult<byte[]>(null); }
    }
}
