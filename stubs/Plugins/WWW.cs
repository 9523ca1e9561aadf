// Stand-in for UnityEngine.WWW as the game uses it: the "URL" is a local file path, read at once (a missing
// file gives no bytes), so isDone is true from the start and `yield return www` goes on at the next frame.
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url) { bytes = File.Exists(url) ? File.ReadAllBytes(url) : new byte[0]; }

        public bool isDone { get { return true; } }

        public byte[] bytes { get; }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (bytes.Length > 0) texture.LoadImage(bytes);
        }

        public void Dispose() { }
    }
}
