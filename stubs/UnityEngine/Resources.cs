// Stand-in for UnityEngine.Resources and UnityEngine.PlayerPrefs. Resources reads the files of the
// folder Root (src/Resources; a setting) and hands out the prefab templates the player registers.
// PlayerPrefs keeps strings in memory and saves them to persistentDataPath/playerprefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The Resources folder (src/Resources).</summary>
        public static string Root { get; set; }

        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
        static readonly string[] sExtensions = { ".txt", ".json", ".csv", ".bytes", ".png", ".jpg", ".wav", ".mp3", ".ogg" };

        /// <summary>Makes Load("Prefabs/" + name) return template.</summary>
        public static void RegisterPrefab(string name, GameObject template) { sPrefabs[name] = template; }

        public static Object Load(string path)
        {
            if (path.StartsWith("Prefabs/") && sPrefabs.TryGetValue(path.Substring(8), out GameObject prefab))
                return prefab;
            if (sCache.TryGetValue(path, out Object cached))
                return cached;
            string file = sExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            return file == null ? null : sCache[path] = LoadFile(file);
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            if (typeof(T) == typeof(Sprite) && asset is Texture2D texture)
            {
                if (!sCache.TryGetValue("sprite:" + path, out Object sprite))
                {
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = texture.name;
                    sCache["sprite:" + path] = sprite;
                }
                return (T)sprite;
            }
            return asset as T;
        }

        /// <summary>Every asset of type T in the folder path and below, by file name.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
                return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => sExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(Path.GetRelativePath(Root, f).Replace('\\', '/')[..^Path.GetExtension(f).Length]))
                .Where(a => a != null).ToArray();
        }

        /// <summary>
        /// This does nothing here, and loaded assets stay in sCache for the whole run; Unity frees
        /// assets that nothing references and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        static Object LoadFile(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                    Texture2D t = new Texture2D(2, 2);
                    t.LoadImage(bytes);
                    asset = t;
                    break;
                case ".wav":
                case ".mp3":
                case ".ogg":
                    // A sound file becomes an empty AudioClip, and its bytes are read but never
                    // decoded; Unity imports the sound's samples.
                    asset = new AudioClip();
                    break;
                default:
                    asset = new TextAsset(bytes);
                    break;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues = new Dictionary<string, string>();
        static string sLoadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (Application.persistentDataPath != null && sLoadedFrom != Application.persistentDataPath)
                    Reload();
                return sValues;
            }
        }

        /// <summary>Drops the values in memory and reads the saved file again (as at a start).</summary>
        public static void Reload()
        {
            sLoadedFrom = Application.persistentDataPath;
            sValues = sLoadedFrom != null && File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            if (Application.persistentDataPath == null)
                return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
