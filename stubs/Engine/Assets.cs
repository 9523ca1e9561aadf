// Stand-in for the Unity engine: assets (TextAsset, Sprite, Texture2D, Font, Material, AudioClip) and
// Resources, which reads the text files and PNG sprites of the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;
        private readonly byte[] _bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { _text = text; _bytes = Encoding.UTF8.GetBytes(text); }

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            _bytes = data;
            _text = Encoding.UTF8.GetString(data);
        }

        public string text { get { return _text; } }

        public byte[] bytes { get { return _bytes; } }
    }

    public enum TextureFormat { ARGB32 = 5, RGBA4444 = 13 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture2D : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Reads the size from a PNG header; the pixels themselves are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Rect textureRect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;

        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, textureRect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }
    }

    public class Material : Object { }

    public class AudioClip : Object
    {
        public float length = 1f;

        public bool LoadAudioData() { return true; }

        /// <summary>A silent clip of that many seconds.</summary>
        public static AudioClip Create(string name, float lengthSeconds) { return new AudioClip { name = name, length = lengthSeconds }; }
    }

    public static class Resources
    {
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        private static Object LoadFile(string file, Type type)
        {
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            }
            if (type == typeof(Sprite) && Path.GetExtension(file) == ".png")
            {
                Texture2D texture = new Texture2D(0, 0) { name = Path.GetFileNameWithoutExtension(file) };
                texture.LoadImage(File.ReadAllBytes(file));
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == stem)
                {
                    Object o = LoadFile(file, systemTypeInstance);
                    if (o != null) return o;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    if (LoadFile(file, typeof(T)) is T t) list.Add(t);
                }
            }
            else if (Load(path, typeof(T)) is T single) list.Add(single);
            return list.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}
