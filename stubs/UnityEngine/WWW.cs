// Stand-in for Unity's WWW. There is no network here and the servers that the scripts name can't be
// had, so an address is read from a folder of this machine, set by the setting WWW_ROOT:
// http(s)://HOST/PATH?QUERY is the file WWW_ROOT/HOST/PATH?QUERY. A missing file, or no WWW_ROOT,
// sets error as a failed download does. The download is done when the WWW is made.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public string text = string.Empty;
        public string error;
        public byte[] bytes = new byte[0];
        public bool isDone = true;

        public WWW(string url)
        {
            string root = Environment.GetEnvironmentVariable("WWW_ROOT");
            int scheme = url.IndexOf("://");
            string file = string.IsNullOrEmpty(root) || scheme < 0 ? null : Path.Combine(root, url.Substring(scheme + 3));
            if (file == null)
            {
                error = "Cannot resolve destination host";
            }
            else if (!File.Exists(file))
            {
                error = "404 Not Found";
            }
            else
            {
                bytes = File.ReadAllBytes(file);
                text = Encoding.UTF8.GetString(bytes);
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                LoadImageIntoTexture(texture);
                return texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(bytes);
        }

        public void Dispose()
        {
        }
    }
}
