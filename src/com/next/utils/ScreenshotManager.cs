/*
 * Saves images into a device photo album and registers them with a media scan, as coroutines that
 * callers step frame by frame. SaveExistingImage encodes a texture to PNG and hands the write to
 * Co_Save. Co_Save builds a numbered, dated file name, writes under DCIM/albumName, runs
 * Co_saveToGallery, then waits 15 more frames. The counter is kept in PlayerPrefs, so numbers keep
 * rising across sessions. ImportExistingScreenshotToGallery scans an existing file, on Android
 * only.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using Object = UnityEngine.Object;

namespace com.next.utils
{
    public class ScreenshotManager : MonoBehaviour
    {
        public static bool HasPhotoLibraryPermission
        {
            get
            {
                // Always reports permission as granted.
                return true;
            }
        }

        public static int ScreenShotNumber
        {
            get
            {
                // GetInt returns 0 for a missing key, so the first save is numbered 1.
                return PlayerPrefs.GetInt("screenShotNumber");
            }
            set
            {
                PlayerPrefs.SetInt("screenShotNumber", value);
            }
        }

        public static IEnumerator SaveExistingImage(Texture2D tex, string fileName, string albumName = "MyScreenshots")
        {
            // Encoding waits until Co_Save has chosen the path. The inner enumerator is stepped by
            // hand with one null yield per step, so every inner step, including a yielded
            // WaitForSeconds, takes one frame here.
            IEnumerator saving = Co_Save((string s) =>
                {
                    byte[] bytes = tex.EncodeToPNG();
                    File.WriteAllBytes(s, bytes);
                },
            fileName, albumName);
            while (saving.MoveNext())
            {
                yield return null;
            }
        }

        private static IEnumerator Co_Save(Action<string> savingAction, string fileName, string albumName = "MyScreenshots")
        {
            string date = DateTime.Now.ToString("dd-MM-yy");

            // Incremented before naming, so the stored counter equals the number in the file name.
            ScreenShotNumber++;
            
            // e.g. fileName "shot" as save number 7 gives shot_7_, then the day-month-year date,
            // then .png.
            string screenshotFilename = fileName + "_" + ScreenShotNumber + "_" + date + ".png";
            TBLog.LogInfo("Save screenshot " + screenshotFilename);

            // Goes four directory levels up from persistentDataPath, then into DCIM and the album
            // folder.
            string androidPath = "/../../../../DCIM/" + albumName + "/" + screenshotFilename;
            string path = Application.persistentDataPath + androidPath;

            //need this because if the picture folder(albumName)
            //doesnt already exist it will get saved into the base picture directory
            string pathonly = Path.GetDirectoryName(path);
            Directory.CreateDirectory(pathonly);

            savingAction(path);

            IEnumerator gallerySaving = Co_saveToGallery(path);
            while (gallerySaving.MoveNext())
            {
                yield return null;
            }

            int numOfFramesToWaitAfterPhotoSaved = 15;
            int curFrame = 0;
            while (curFrame < numOfFramesToWaitAfterPhotoSaved)
            {
                //need to wait a couple frames for some reason
                yield return null;
                curFrame++;
            }
        }

        private static IEnumerator Co_saveToGallery(string path)
        {
            // Asks the Java class's scanMedia for up to 10 tries, half a second apart when Unity
            // runs this coroutine directly. It stops at the first true result and ends silently
            // after ten failures.
            AndroidJavaClass ajc = new AndroidJavaClass("com.ryanwebb.androidscreenshot.MainActivity");

            int numOfMediaScanRetries = 10;
            for (int i = 0; i < numOfMediaScanRetries; i++)
            {
                bool photoSaved = ajc.CallStatic<bool>("scanMedia", path);
                if (photoSaved)
                {
                    yield break;
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        public static IEnumerator ImportExistingScreenshotToGallery(string filePath)
        {
            TBLog.LogInfo("Import existing screenshot to gallery " + filePath);

            // On other platforms the file is only logged.
            if (Application.platform == RuntimePlatform.Android)
            {
                IEnumerator gallerySaving = Co_saveToGallery(filePath);
                while (gallerySaving.MoveNext())
                {
                    yield return null;
                }
            }
        }
    }
}
