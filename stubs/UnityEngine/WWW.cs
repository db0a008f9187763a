// Stand-in for UnityEngine.WWW and UnityEngine.RemoteSettings. There is no network: WWW reads
// file:// URLs from the disk and serves http(s)://host/path from ServeRoot/host/path (stubs/www);
// RemoteSettings serves the values of the JSON file FilePath (stubs/remote-settings.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        /// <summary>The folder that stands in for the web servers (stubs/www).</summary>
        public static string ServeRoot { get; set; }

        Texture2D mTexture;

        /// <summary>Loads at once: isDone is true when the constructor returns.</summary>
        public WWW(string url)
        {
            string file;
            if (url.StartsWith("file://"))
            {
                file = url.Substring(7).TrimStart('/');
                if (!Path.IsPathRooted(file))
                    file = "/" + file;
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Uri uri = new Uri(url);
                file = Path.Combine(ServeRoot, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            }
            else
            {
                error = "Unsupported URL " + url;
                file = null;
            }
            if (file != null && File.Exists(file))
                bytes = File.ReadAllBytes(file);
            else if (file != null)
                error = url.StartsWith("file://") ? "Couldn't open file " + file : "404 Not Found";
            bytes ??= new byte[0];
            text = error == null ? new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd() : "";
        }

        public string error { get; }
        public byte[] bytes { get; }
        public string text { get; }
        public bool isDone => true;
        public override bool keepWaiting => !isDone;

        /// <summary>The loaded image (its size from the PNG/JPEG header); null after an error.</summary>
        public Texture2D texture
        {
            get
            {
                if (error != null)
                    return null;
                if (mTexture == null)
                {
                    // An undecodable image gives Unity's 8x8 error texture.
                    mTexture = new Texture2D(8, 8);
                    mTexture.LoadImage(bytes);
                }
                return mTexture;
            }
        }

        /// <summary>Nothing to release: the file was read whole in the constructor.</summary>
        public void Dispose() { }

        /// <summary>Percent-escapes as Uri.EscapeDataString, with spaces as '+' (WWW.EscapeURL's form).</summary>
        public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        /// <summary>The JSON file of remote values (stubs/remote-settings.json).</summary>
        public static string FilePath { get; set; }

        public static event UpdatedEventHandler Updated;

        static Dictionary<string, string> sValues;

        /// <summary>Reads FilePath again and raises Updated (as a fetch from the server would).</summary>
        public static void ForceUpdate()
        {
            sValues = Read();
            Updated?.Invoke();
        }

        /// <summary>A value as a string (other JSON values as their JSON text); read at first use.</summary>
        public static string GetString(string key, string defaultValue = "")
        {
            sValues ??= Read();
            return sValues.TryGetValue(key, out string v) ? v : defaultValue;
        }

        static Dictionary<string, string> Read()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (FilePath == null || !File.Exists(FilePath))
                return values;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            return values;
        }
    }
}
