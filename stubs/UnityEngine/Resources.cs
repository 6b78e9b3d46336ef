// Stand-in for the Unity engine: Resources (files under the host's resources folder) and the asset types it loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Load(path) finds a file "path.*" under the resources folder. TextAsset reads it (any extension);
    /// other asset types are blank placeholders named after the file; no file gives null.
    /// </summary>
    public static class Resources
    {
        internal static string s_Folder;
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Find(path);
            if (file == null)
            {
                return null;
            }
            // An explicit type is used whatever the file's extension, so Load<Texture> on a text
            // file gives a blank Texture, where Unity gives null because the asset is not of that
            // type.
            Type type = systemTypeInstance;
            if (type == typeof(Object))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                type = ext == ".png" || ext == ".jpg" ? typeof(Texture) : ext == ".wav" || ext == ".ogg" || ext == ".mp3" ? typeof(AudioClip) : ext == ".prefab" ? typeof(GameObject) : typeof(TextAsset);
            }
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached != null)
            {
                return cached;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (type == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (type == typeof(GameObject))
            {
                asset = UnityHost.NewPrefab(name);
            }
            else if (type == typeof(AudioClip))
            {
                asset = AudioClip.FromFile(file);
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type))
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                return null;
            }
            asset.name = name;
            s_Cache[key] = asset;
            return asset;
        }

        static string Find(string path)
        {
            if (string.IsNullOrEmpty(s_Folder))
            {
                return null;
            }
            string dir = Path.Combine(s_Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            return files.Length > 0 ? files[0] : null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in new List<KeyValuePair<string, Object>>(s_Cache))
            {
                if (pair.Value == assetToUnload)
                {
                    s_Cache.Remove(pair.Key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The whole cache is cleared, even assets still in use, so the next Load of a path
            // gives a new object; Unity keeps referenced assets loaded and returns the same one.
            s_Cache.Clear();
            return new AsyncOperation();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes
        {
            get { return (byte[])m_Bytes.Clone(); }
        }

        /// <summary>UTF-8, without a byte-order mark.</summary>
        public string text
        {
            get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Sprite : Object
    {
    }

    public enum AudioDataLoadState
    {
        Unloaded, Loading, Loaded, Failed
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

        public float length
        {
            get { return frequency > 0 ? samples / (float)frequency : 0; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // channels and stream are ignored here, while Unity's clip keeps its channel count.
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency, loadState = AudioDataLoadState.Loaded };
        }

        /// <summary>A RIFF/WAVE file gives its real length; any other file a clip of no samples.</summary>
        internal static AudioClip FromFile(string file)
        {
            var clip = new AudioClip();
            byte[] b = File.ReadAllBytes(file);
            if (b.Length >= 12 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE")
            {
                int blockAlign = 1;
                for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
                {
                    string id = Encoding.ASCII.GetString(b, i, 4);
                    if (id == "fmt ")
                    {
                        clip.frequency = BitConverter.ToInt32(b, i + 12);
                        blockAlign = Math.Max(1, (int)BitConverter.ToInt16(b, i + 20));
                    }
                    else if (id == "data")
                    {
                        clip.samples = BitConverter.ToInt32(b, i + 4) / blockAlign;
                        break;
                    }
                }
            }
            return clip;
        }

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }
}
