/*
 * Loads textures from file paths through WWW coroutines and caches them by id for later lookup and
 * release. Each path is converted by TBUtils.prepareFilePath, the result is stored under its id,
 * replacing any earlier texture with that id, and failures are logged to the debug popup instead
 * of thrown. The callback overload waits for the inner coroutine and then calls onFinished with
 * the id whether or not loading succeeded, so a null from GetTextureWithId marks a failed load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.next.utils;
using UnityEngine;

namespace com.seldelix.reader.utils
{
   public class TBTextureLoader : MonoSingleton<TBTextureLoader>
   {
      private Dictionary<string, Texture> loadedTextures;

      protected override void Init()
      {
         loadedTextures = new Dictionary<string, Texture>();
      }

      public void LoadTexture(string textureId, string pathToTexture, Action<string> onFinished)
      {
         StartCoroutine(Co_LoadTexture(textureId, pathToTexture, onFinished));
      }
      
      public void LoadTexture(string textureId, string pathToTexture)
      {
         StartCoroutine(Co_LoadTexture(textureId, pathToTexture, false));
      }

      public IEnumerator Co_LoadTexture(string textureId, string pathToTexture, Action<string> onFinished)
      {
         yield return StartCoroutine(Co_LoadTexture(textureId, pathToTexture, false));

         onFinished(textureId);
      }

      public IEnumerator Co_LoadTexture(string textureId, string pathToTexture, bool textureReadWriteEnabled)
      {
         // A null path skips loading and caching entirely; the callback overload still reports
         // finished.
         if (pathToTexture != null)
         {
            string url = TBUtils.prepareFilePath(pathToTexture);
            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
               Texture loadedTexture = textureReadWriteEnabled ? www.texture : www.textureNonReadable;

               loadedTexture.wrapMode = TextureWrapMode.Clamp;

               if (loadedTexture != null)
               {
                  if (loadedTextures.ContainsKey(textureId))
                  {
                     loadedTextures[textureId] = loadedTexture;
                  }
                  else
                  {
                     loadedTextures.Add(textureId, loadedTexture);
                  }
               }

               if (loadedTexture == null)
               {
                  DebugPopup.Instance.LogError("Failed to load texture1 from: " + pathToTexture + " -> url: " + url + " == www.url: " + www.url + ": texture is null");
               }
            }
            else
            {
               DebugPopup.Instance.LogError("Failed to load texture2 from: " + pathToTexture + " -> url: " + url + " == www.url: " + www.url + ": " + www.error);
            }

            // The request is disposed on both paths once its texture has been taken.
            www.Dispose();
         }
      }

      public void UnloadTexture(string textureId)
      {
         if (textureId != null)
         {
            Texture existingTexture = GetTextureWithId(textureId);
            if (existingTexture != null)
            {
               loadedTextures.Remove(textureId);
               // The texture is removed from the cache and destroyed, so anything still holding it
               // loses it; unknown or null ids do nothing.
               Destroy(existingTexture);
            }
         }
      }

      public Texture GetTextureWithId(string textureId)
      {
         // Returns null for unknown ids rather than throwing.
         Texture loadedTexture = null;
         if (loadedTextures.ContainsKey(textureId))
         {
            loadedTexture = loadedTextures[textureId];
         }
         return loadedTexture;
      }
   }
}
