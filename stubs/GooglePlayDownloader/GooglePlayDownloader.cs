// Stand-in for the Google Play OBB Downloader plugin: an Android device whose expansion file is already present,
// an empty main OBB file kept under Application.persistentDataPath/obb (made there on first use).
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	const string mainOBBName = "main.1.obb";

	public static bool RunningOnAndroid() { return true; }

	public static string GetExpansionFilePath()
	{
		string folder = Path.Combine(Application.persistentDataPath, "obb");
		Directory.CreateDirectory(folder);
		string main = Path.Combine(folder, mainOBBName);
		if (!File.Exists(main)) File.WriteAllBytes(main, new byte[0]);
		return folder;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null) return null;
		string main = Path.Combine(expansionFilePath, mainOBBName);
		return File.Exists(main) ? main : null;
	}

	public static void FetchOBB() { GetExpansionFilePath(); }
}
