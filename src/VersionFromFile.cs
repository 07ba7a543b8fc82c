using System;
using System.Collections;
using com.next.fileoperations;
using com.next.utils;
using UnityEngine;

/// <summary>
/// Reads a version string from a text file in StreamingAssets (through WWW, so it works inside
/// the Android jar too) and answers exactly once: with the trimmed text, or with null when the
/// file can't be read.
/// </summary>
public class VersionFromFile
{
	public void RequestVersionFromStreamingAssetsFile(string fileName, Action<string> onVersion)
	{
		StreamingAssetsManager.Instance.StartCoroutine(Co_Read(fileName, onVersion));
	}

	IEnumerator Co_Read(string fileName, Action<string> onVersion)
	{
		string url = TBUtils.prepareFilePath(Application.streamingAssetsPath + "/" + fileName);
		WWW www = new WWW(url);
		yield return www;
		string version = null;
		if (string.IsNullOrEmpty(www.error))
		{
			version = www.text.Trim();
		}
		else
		{
			TBLog.LogWarning("VersionFromFile: couldn't read " + url + ": " + www.error);
		}
		www.Dispose();
		onVersion(version);
	}
}
