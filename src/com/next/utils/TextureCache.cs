/*
 * MonoBehaviour that caches textures keyed by a Resources path or a URI. A dictionary gives lookup
 * by key, and a parallel list keeps entries in insertion order for eviction. A URI request creates
 * a placeholder entry with a null texture, starts a WWW coroutine and gathers callbacks on that
 * entry until the download fills in the texture. Each successful download then triggers a trim,
 * and a low-memory warning or destruction empties the whole cache.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace com.next.utils
{
	public class TextureCache : MonoBehaviour 
	{
		/// <summary>
		/// Trimming starts once the entry count reaches this value.
		/// </summary>
		public int MaxTexturesInMemory = 24;
		/// <summary>
		/// Upper bound on the entries removed in one trim pass. With the defaults, 24 entries
		/// shrink to 18.
		/// </summary>
		public int TexturesToFreeAtOnce = 6;
		public CacheStrategy strategy = CacheStrategy.FIFO;
		
		private Dictionary<string, TimestampedTexture> cache;
		// We cache the cache since it is most efficient to delete items from a list
		private List<TimestampedTexture> cacheCache;
		
		private void Awake() 
		{
			cache = new Dictionary<string, TimestampedTexture>(MaxTexturesInMemory + 1);
			cacheCache = new List<TimestampedTexture>();
			// Paired with the unsubscribe in OnDestroy.
			LowMemoryEventObserver.Instance.LowMemoryWarningReceived += OnLowMemory; // Handling low memory situatuion will improve the app's overall performance
		}
		
		private void OnLowMemory()
		{
			emptyCache();
			// After every cached texture is destroyed or unloaded, asks Unity to unload assets
			// that are no longer referenced.
			Resources.UnloadUnusedAssets();
		}
		
		private void OnDestroy()
		{
			emptyCache();
			LowMemoryEventObserver.Instance.LowMemoryWarningReceived -= OnLowMemory;
		}
		
		private void emptyCache()
		{
			// We only call unload unused assets on textures loaded from the Resources folder.
			// Otherwise textures loaded from www might get unloaded before the WWW class has
			// time to cache them.
			foreach(TimestampedTexture cachedTexture in cacheCache)
			{
				if(cachedTexture.id.Contains("://"))// www loaded texture;
				    Destroy(cachedTexture.texture);						
				else
				    Resources.UnloadAsset(cachedTexture.texture); // Resources loaded texture;
			}
			
			clearCache();
			}
		
		private void clearCache()
		{
			cache.Clear();
			cacheCache.Clear();
			}
		
		/// <summary>
		/// On a miss this loads synchronously with Resources.Load, and it never starts a trim, so
		/// only URI downloads reduce the cache size. If Resources.Load returns nothing or something
		/// other than a Texture, the entry stays cached with a null texture and null is returned.
		/// </summary>
		public Texture GetTextureFromResourcesFolder(string resourcePath)
		{
			TimestampedTexture timestampedTexture = null;
			timestampedTexture = getTimestampedTextureFromCache(resourcePath);
			if(timestampedTexture == null)
			{
				timestampedTexture = createAndAddTimestampedTextureToCache(resourcePath);
			timestampedTexture.texture = Resources.Load(resourcePath) as Texture;
			}
			return timestampedTexture.texture;
			}
		
		/*
	     Texture will be removed from cache	DANGER!
	     Parameters: texture uri
	    */
		public void RemoveTextureWithUri (string uri)
		{
			
			
			if(cache.ContainsKey(uri))
			{
				cache.Remove(uri);	
			}
			
		}
		
		public void GetTextureFromUri(string uri, Action<string, Texture> onFinishedLoading)
		{
			GetTextureFromUri(uri, onFinishedLoading, false);
		}
		
		/// <summary>
		/// Handles three cases. With no entry, it creates a placeholder, subscribes and starts the
		/// download. An entry with a null texture is still loading, so the callback joins it. A
		/// loaded entry calls back at once, inside this call. The read/write flag only affects the
		/// request that starts the download.
		/// </summary>
		public void GetTextureFromUri(string uri, Action<string, Texture> onFinishedLoading, bool textureReadWriteEnabled)
		{
			TimestampedTexture timestampedTexture = getTimestampedTextureFromCache(uri);
			if(timestampedTexture == null)
			{
				timestampedTexture = createAndAddTimestampedTextureToCache(uri);
				timestampedTexture.onFinishedLoading += onFinishedLoading;
				StartCoroutine(loadTexture(uri, textureReadWriteEnabled));
			}
			else if(timestampedTexture.texture == null)
			{
				timestampedTexture.onFinishedLoading += onFinishedLoading;
			}
			else if(timestampedTexture.texture != null)
			{
				onFinishedLoading(uri, timestampedTexture.texture);
			}
		}
		
		private IEnumerator loadTexture(string uri, bool textureReadWriteEnabled)
		{
			WWW www = new WWW(uri);
			yield return www;
			
			if(string.IsNullOrEmpty(www.error))
			{
				// The entry is looked up again because it may have been evicted during the
				// download. In that case the texture is not stored and no callback runs.
				TimestampedTexture timestampedTexture = getTimestampedTextureFromCache(uri);
				if(timestampedTexture != null)
				{
					timestampedTexture.texture = textureReadWriteEnabled ? www.texture : www.textureNonReadable;
					// Callbacks fire before the trim, so subscribers receive the texture even if
					// the trim then evicts it.
					timestampedTexture.FinishedLoading();
					StartCoroutine(co_ensureCacheSize());
				}
			}
			else
			{
				TBLog.LogError("TextureCache: Could not load texture from url " + www.url + ": " + www.error);
			}
			
			www.Dispose();
		}
		
		private TimestampedTexture createAndAddTimestampedTextureToCache(string key)
		{
			TimestampedTexture timestampedTexture = null;
			if(!cache.TryGetValue(key, out timestampedTexture))
			{
				timestampedTexture = new TimestampedTexture(key, null);
				cache.Add(key, timestampedTexture);
				cacheCache.Add(timestampedTexture);
			}
			return timestampedTexture;
		}
		
		private void addTextureToCache(string key, Texture texture)
		{
			if(texture != null)
			{
				TimestampedTexture timestampedTexture = getTimestampedTextureFromCache(key);
				timestampedTexture.texture = texture;
			}
			else
			{
				TBLog.LogWarning("Got null texture, removing TimestampedTexture placeholder.");
				TimestampedTexture timestampedTexture = getTimestampedTextureFromCache(key);
				if(timestampedTexture != null)
				{
					cacheCache.Remove(timestampedTexture);
					cache.Remove(key);
				}
			}
		}
		
		private TimestampedTexture getTimestampedTextureFromCache(string key)
		{
			TimestampedTexture timestampedTexture = null;
			cache.TryGetValue(key, out timestampedTexture);
			return timestampedTexture;
		}
		
		private IEnumerator co_ensureCacheSize()
		{
			if(cache.Count >= MaxTexturesInMemory)
			{
				int freedCount = 0;
				
				// FIFO frees from the front of the list, where the oldest entries are. LIFO frees
				// from the back, so the newest entry, including one just loaded, goes first.
				if(strategy == CacheStrategy.FIFO)
				{
					while(cacheCache.Count > 0)
					{
						freeTextureAtIndex(0);
						freedCount++;
						if(freedCount >= TexturesToFreeAtOnce)
					    		break;
					}
				}
				else
				{
					for(int i = cacheCache.Count - 1; i >= 0; i--)
					{
						freeTextureAtIndex(i);
						freedCount++;
						if(freedCount >= TexturesToFreeAtOnce)
					    		break;
					}
				}
				
				yield return null;
				Resources.UnloadUnusedAssets();
			}
		}
		
		private void freeTextureAtIndex(int index)
		{
			TimestampedTexture texture = cacheCache[index];
			cache.Remove(texture.id);
			cacheCache.RemoveAt(index);
			
			if(texture.texture == null)
			{
				// Since we don't have a texture loaded this TimestampedTexture only is a placeholder
				// and texture loading callbacks are added to it. We need to remove these callbacks here
				// manually since we don't have a good way to cancel the loading.
				texture.FinishedLoading();
			}
		}
		
		public class TimestampedTexture
		{
			public string id;
			public Texture texture;
			
			public TimestampedTexture(string id, Texture texture)
			{
				this.id = id;
				this.texture = texture;
			}
			
			public event Action<string, Texture> onFinishedLoading;
			/// <summary>
			/// Invokes every subscriber once with the current id and texture, then clears them, so
			/// a repeat call does nothing until new subscribers arrive. A placeholder that is
			/// evicted reports a null texture this way.
			/// </summary>
			public void FinishedLoading()
		    {
				if(onFinishedLoading != null)
				{
					onFinishedLoading(id, texture);
					onFinishedLoading = null;
				}
			}
		}
		
		public enum CacheStrategy { LIFO, FIFO }
	}
}
