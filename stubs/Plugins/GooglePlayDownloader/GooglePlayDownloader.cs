// Stand-in for the Google Play OBB Downloader plug-in: finds expansion files in a local folder; nothing is downloaded.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Expansion files are main.&lt;version&gt;.&lt;package&gt;.obb and patch.….obb in ExpansionFolder (default
/// persistentDataPath/obb; null = no external storage). There is no store to fetch from: FetchOBB only logs,
/// so a missing file stays missing until something puts it in the folder.
/// </summary>
public static class GooglePlayDownloader
{
	static string folder;
	static bool folderSet;

	public static string PublicKey;

	public static string ExpansionFolder
	{
		get { return folderSet ? folder : Path.Combine(Application.persistentDataPath, "obb"); }
		set { folder = value; folderSet = true; }
	}

	public static void InitGooglePlayDownloader(string base64PublicKey)
	{
		PublicKey = base64PublicKey;
	}

	public static string GetExpansionFilePath()
	{
		return ExpansionFolder;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "main.*.obb");
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "patch.*.obb");
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: no Play Store here, expansion files are not downloaded");
	}

	static string Find(string dir, string pattern)
	{
		if (dir == null || !Directory.Exists(dir))
			return null;
		string[] files = Directory.GetFiles(dir, pattern);
		Array.Sort(files, StringComparer.Ordinal);
		return files.Length == 0 ? null : files[0];
	}
}
