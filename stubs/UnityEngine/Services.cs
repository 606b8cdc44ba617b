// Stand-in for the Unity engine's services: Time, Debug, Application (the browser's stand-in prints
// the address it opens), Resources (reads the Resources folder beside the program), JsonUtility
// (through System.Text.Json), PlayerPrefs (strings kept in one JSON file whose path is a setting)
// and Social (the sign-in and leaderboard stand-in: sign-in always succeeds, boards keep the best
// score and are printed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        LinuxPlayer,
        IPhonePlayer,
        Android,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Unknown,
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        // Settings of the host: the platform it plays and whether the network is there.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        private static readonly Dictionary<string, SystemLanguage> languages = new Dictionary<string, SystemLanguage>
        {
            { "zh_TW", SystemLanguage.ChineseTraditional }, { "zh_HK", SystemLanguage.ChineseTraditional },
            { "zh", SystemLanguage.ChineseSimplified }, { "en", SystemLanguage.English }, { "fr", SystemLanguage.French },
            { "de", SystemLanguage.German }, { "it", SystemLanguage.Italian }, { "ja", SystemLanguage.Japanese },
            { "ko", SystemLanguage.Korean }, { "pt", SystemLanguage.Portuguese }, { "ru", SystemLanguage.Russian },
            { "es", SystemLanguage.Spanish },
        };

        // Read from LANG, such as ja_JP.UTF-8.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                foreach (var pair in languages)
                {
                    if (lang.StartsWith(pair.Key)) return pair.Value;
                }
                return SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("[browser] " + url);
    }

    public static class Resources
    {
        private static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        // A text file gives a TextAsset with its text; a sprite or a sound gives a blank object named
        // after its file where the file exists, else null.
        public static Object Load(string path, Type type)
        {
            string directory = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            if (asset is TextAsset text) text.text = File.ReadAllText(file);
            return asset;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public static class PlayerPrefs
    {
        private static string file = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.json";
        private static Dictionary<string, string> values;

        // The file that keeps the strings; a setting of the host and of each test.
        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        private static Dictionary<string, string> Values =>
            values ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }
    }

    public static class Social
    {
        private static readonly Dictionary<string, long> boards = new Dictionary<string, long>();

        public static LocalUser localUser { get; } = new LocalUser();

        public class LocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        public static long BestScore(string board) => boards.TryGetValue(board, out long score) ? score : 0;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            boards[board] = Math.Max(score, BestScore(board));
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[leaderboard] " + (boards.Count == 0 ? "no scores yet" : string.Join(", ", boards.Select(b => b.Key + ": " + b.Value))));
        }

        public static void ShowAchievementsUI() => Console.WriteLine("[achievements] none");

        public static void ReportProgress(string achievement, double progress, Action<bool> callback) => callback(true);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}
