// Stand-in for the Unity engine: Application, Screen, SystemInfo, PlayerPrefs, WWW, Social (host-settable values).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian
    }

    public enum DeviceType
    {
        Unknown, Handheld, Console, Desktop
    }

    public static class Application
    {
        /// <summary>
        /// Empty until the host sets it, unlike Unity, which always gives a per-application folder;
        /// while it is empty, PlayerPrefs keep values only in memory.
        /// </summary>
        internal static string s_PersistentDataPath = "";

        public static string persistentDataPath
        {
            get { return s_PersistentDataPath; }
        }

        /// <summary>The game ships for Android.</summary>
        public static RuntimePlatform platform
        {
            // Fixed at Android on any host, unlike Unity, which reports the platform actually
            // running.
            get { return RuntimePlatform.Android; }
        }

        public static bool isPlaying
        {
            // Always true here, unlike Unity, where it is false in the editor outside play mode.
            get { return true; }
        }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string bundleIdentifier { get; set; } = "";

        public static void OpenURL(string url)
        {
            // Only records the URL, unlike Unity, which opens it.
            UnityHost.openedUrls.Add(url);
        }

        public static void Quit()
        {
            // Only sets a flag, unlike Unity, which closes the player.
            UnityHost.quitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
    }

    /// <summary>Kept in memory and written to PlayerPrefs.txt under persistentDataPath on each change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();

        static string FilePath
        {
            get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        internal static void Load()
        {
            s_Values.Clear();
            string path = FilePath;
            if (path != null && File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        s_Values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                }
            }
        }

        public static void Save()
        {
            string path = FilePath;
            if (path != null)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                var lines = new List<string>();
                foreach (var pair in s_Values)
                {
                    lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
                }
                File.WriteAllLines(path, lines);
            }
        }

        static void Set(string key, string value)
        {
            s_Values[key] = value;
            // Writes the file on every change, unlike Unity, which writes to disk on Save or when
            // the application quits.
            Save();
        }

        public static bool HasKey(string key)
        {
            return s_Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }

    public class WWW
    {
        /// <summary>URL-encodes the text, spaces as '+'.</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    public static class Social
    {
        public static ILocalUser localUser { get; } = new SocialPlatforms.Impl.LocalUser();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>No social platform on the stand-in: the user stays signed out unless the host sets it.</summary>
    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName { get; private set; } = "";
    }
}

namespace UnityEngine.iOS
{
    public enum DeviceGeneration
    {
        Unknown = 0, iPhone = 1, iPad1Gen = 7
    }

    public static class Device
    {
        public static DeviceGeneration generation
        {
            get { return DeviceGeneration.Unknown; }
        }
    }
}
