// Stand-in for UnityEngine.Application, SceneManagement and LogType: scene loading through Engine, the log hook and the host's data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Log, Exception }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-data");

        public static event LogCallback logMessageReceived;

        /// <summary>The folder for the game's saved data; the host sets it.</summary>
        public static string persistentDataPath
        {
            get { return _persistentDataPath; }
            set
            {
                PlayerPrefs.Flush();
                _persistentDataPath = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// This is always "1.0" here. Unity returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version { get; } = "1.0";

        /// <summary>The language of the machine's culture; the host may set it.</summary>
        public static SystemLanguage systemLanguage { get; set; } =
            Enum.TryParse(System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;
        /// <summary>
        /// These three are fixed at false here, whatever the machine. Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isWebPlayer { get { return false; } }

        public static int loadedLevel { get { return Engine.LoadedLevel; } }
        public static string loadedLevelName { get { return Engine.LoadedLevelName; } }

        public static void LoadLevel(int index) { Engine.RequestLoad(index, false, false); }
        public static void LoadLevel(string name) { LoadLevel(Engine.SceneIndex(name)); }
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(index, false, true); }
        public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(Engine.SceneIndex(name)); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Engine.RequestLoad(index, true, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadLevelAdditiveAsync(Engine.SceneIndex(name)); }

        /// <summary>
        /// This does nothing here. Unity calls the named JavaScript function in the hosting web
        /// page.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }

        /// <summary>Host reader (not Unity): true once Quit was called since Engine.Reset.</summary>
        public static bool QuitCalled { get; internal set; }

        /// <summary>
        /// Unity's Quit shuts the player down. Here it only records the call and sends
        /// OnApplicationQuit to active, enabled behaviours, and frames keep running.
        /// </summary>
        public static void Quit()
        {
            QuitCalled = true;
            Engine.ForEachBehaviour(b => Engine.CallMessage(b, "OnApplicationQuit"));
        }

        internal static void ClearLogHandlers() { logMessageReceived = null; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Events.UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return new Scene(Engine.LoadedLevelName, Engine.LoadedLevel); }

        public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        internal static void RaiseUnloaded(Scene scene) { sceneUnloaded?.Invoke(scene); }
    }
}
