/*
 * Sets the quality level from GameConfig.IsHiDef. Then, only on Android, it looks for the main
 * expansion file through GooglePlayDownloader. If the file already exists, the LoadingGui scene
 * loads at once. If not, a fetch starts and the loadLevel coroutine polls every half second until
 * the path appears, opens the file through WWW, and switches scene when no error is reported. Off
 * Android, or with no expansion path, the current scene stays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DownloadObb : MonoBehaviour {
    private string expPath;
    private bool alreadyLogged = false;

    private bool downloadStarted = false;
    private string nextScene = "LoadingGui";

    void SetQuality() {
        if (!GameConfig.IsHiDef) {
            QualitySettings.SetQualityLevel(0, true);
        } else {
            QualitySettings.SetQualityLevel(1, true);
        }
    }

    void Start() {
        SetQuality();
        if (!GooglePlayDownloader.RunningOnAndroid()) return;

        expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null) {
        } else {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            if (mainPath == null) {
                GooglePlayDownloader.FetchOBB();
                StartCoroutine(loadLevel());
            } else {
                Application.LoadLevel(nextScene);
            }
        }
    }


    protected IEnumerator loadLevel() {

        string mainPath;
        do {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.LogWarning("waiting mainPath " + mainPath);
        } while (mainPath == null);

        // downloadStarted keeps a second run of this coroutine on the same component from loading
        // the file again.
        if (!downloadStarted) {
            downloadStarted = true;
            string uri = "file://" + mainPath;
            Debug.LogWarning("downloading " + uri);

            WWW www = WWW.LoadFromCacheOrDownload(uri, 0);

            yield return www;

            if (www.error != null) {
                Debug.LogError("wwww error " + www.error);
            } else {
                Application.LoadLevel(nextScene);

            }
        }

    }
}
