/*
 * Copies a file from the streaming assets folder to a destination folder, by default the
 * persistent data path, as a coroutine on this singleton. The public methods build both paths and
 * start the copy coroutine. That coroutine skips an existing file unless overwrite is set, reads
 * the source through WWW on Android and copies it with File.Copy elsewhere. onFinish gets the
 * destination path on success or when the file already exists. onError is called only on the
 * Android route.
 */
using System;
using System.Collections;
using System.IO;
using com.next.utils;
using UnityEngine;

namespace com.next.fileoperations{

	public class StreamingAssetsManager : MonoSingleton<StreamingAssetsManager> {
		
		public void CopyFileFromStreamingAssetsToPersistentDataPath(string fileName, bool overwrite, Action<string> onFinish, Action onError)
		{
			CopyFileFromStreamingAssetsToPath(fileName,overwrite, Application.persistentDataPath, onFinish, onError);
		}
		public void CopyFileFromStreamingAssetsToPath(string fileName, bool overwrite, string destinationPath, Action<string> onFinish, Action onError)
		{
			// The parts are joined with '/', so fileName may include subfolders: "covers/a.jpg"
			// becomes the streaming assets path plus "/covers/a.jpg".
			string sourceFilePath = Application.streamingAssetsPath + Path.AltDirectorySeparatorChar + fileName;
			string destinationFilePath = destinationPath + Path.AltDirectorySeparatorChar + fileName;
			StartCoroutine(CopyFileFromStreamingAssetsSourcePathToDestinationPath(sourceFilePath, destinationFilePath, overwrite, onFinish, onError));
		}

		public IEnumerator CopyFileFromStreamingAssetsSourcePathToDestinationPath(string sourceFilePath, string destinationFilePath, bool overwrite, Action<string> onFinish, Action onError)
		{
			if (!File.Exists(destinationFilePath) || overwrite)
			{
				// The old file is removed before reading, so a failed Android read leaves nothing
				// at the destination.
				if (File.Exists (destinationFilePath) && overwrite) {
					File.Delete (destinationFilePath);
				}

				TBLog.LogInfo ("------> Try to copy cover \"" + sourceFilePath + "\"");
				if (isAndroidDevice)
				{
					// Yielding the nested coroutine means this one ends only after the copy and
					// its callbacks have run.
					yield return StartCoroutine(unpackFromJarFileAndCopyToPath(sourceFilePath, destinationFilePath, onFinish, onError));
				}
				else
				{
					yield return StartCoroutine(directlyCopyFromStreamingAssetsToPath(sourceFilePath, destinationFilePath, onFinish, onError));
				}
			} else {
				if (null != onFinish)
					onFinish(destinationFilePath);
			}

		}
		
		private IEnumerator directlyCopyFromStreamingAssetsToPath(string sourceFilePath, string destinationFilePath, Action<string> onFinish, Action onError)
		{
			createDirectoryStructureForFilePathIfNeeded(destinationFilePath);
			// An exception thrown here leaves the coroutine, and neither callback runs.
			File.Copy(sourceFilePath, destinationFilePath,true);
			TBLog.LogInfo ("finished copying cover to " + destinationFilePath);
			if (null != onFinish)
				onFinish(destinationFilePath);
			
			yield return null;
		}
		
		private IEnumerator unpackFromJarFileAndCopyToPath(string sourceFilePath, string destinationFilePath, Action<string> onFinish, Action onError)
		{
			
			// On Android the streaming assets sit inside the packaged archive, so they are read by
			// URL and not through File.
			WWW www = new WWW(sourceFilePath);
			yield return www;
			
			if (!errorOccured(www))
			{
				createDirectoryStructureForFilePathIfNeeded(destinationFilePath);
				File.WriteAllBytes(destinationFilePath, www.bytes);
				TBLog.LogInfo ("finished copying cover to " + destinationFilePath);
				
				if (null != onFinish)
					onFinish(destinationFilePath);
			} else {
				TBLog.LogError("Error: "+www.error+" while unpacking file from jar in path: " + sourceFilePath);
				if (null != onError)
				{
					onError();
				}
			}
		}

		private void createDirectoryStructureForFilePathIfNeeded (string filePath)
		{
			string path = Path.GetDirectoryName (filePath);
			if (!Directory.Exists (path)) {
				Directory.CreateDirectory (path);
			}
		}
		
		private bool errorOccured (WWW www)
		{
			return !(string.IsNullOrEmpty (www.error));
		}
		
		bool isAndroidDevice {
			get {
				return Application.platform == RuntimePlatform.Android;
			}
		}
	}
}
