// Stand-in for UnityEngine.Application: scene loading goes through the host's scene table (Host.LoadScene);
// OpenURL logs the address and opens nothing; persistentDataPath is the host's data folder.
namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isPlaying => true;
        public static bool isEditor => Host.IsEditor;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath => Host.DataFolder;
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        public static void LoadLevel(string name) => Host.QueueLoad(name, false);
        public static void LoadLevelAdditive(string name) => Host.QueueLoad(name, true);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { Host.QueueLoad(name, true); return new AsyncOperation(); }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
        public static void Quit() => Debug.Log("Application.Quit");
    }
}


namespace UnityEngine
{
    // Stand-in for UnityEngine.QualitySettings: keeps the chosen level.
    public static class QualitySettings
    {
        public static int level { get; private set; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }
}
