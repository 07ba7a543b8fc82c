/*
 * Static, stateless helpers for Unity code: building child objects and adding up offsets in a
 * transform hierarchy, fitting a page to the screen aspect, copying textures, making animation
 * curves, and turning lists, paths and markup into strings. The methods stand alone; only
 * getChildPositionInParent calls hasParent, and a few read Screen size or write through TBLog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.next.utils;
using com.seldelix.reader.utils;
using UnityEngine;
using System.IO;

namespace com.next.utils {
	public class TBUtils {
	
		public TBUtils() {
		}
		
		public static GameObject CreateGameObject(string name, Transform parent) {
			// Setting parent keeps the world position, so the local values are reset afterwards to
			// sit at the parent's origin.
			GameObject obj = new GameObject(name);
			obj.transform.parent = parent;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			return obj;
		}
		
		/// <summary>
		/// Adds the localPosition of the child and of each ancestor up to parent, ignoring rotation
		/// and scale; the walk also ends at a root object. The child must have a parent.
		/// </summary>
		public static Vector3 getChildPositionInParent(GameObject parent, GameObject child, bool includingLastParentPosition) {
			Vector3 currentChildPosition = child.transform.localPosition;
	
			GameObject nextParent = child.transform.parent.gameObject;
			while(hasParent(nextParent) && !nextParent.Equals(parent)) {
				currentChildPosition += nextParent.transform.localPosition;
				nextParent = nextParent.transform.parent.gameObject;
			}
				
			// The object that ended the walk adds its offset only with this flag: a child at
			// (1,0,0) under A at (0,2,0) under parent gives (1,2,0).
			if(includingLastParentPosition) {
				currentChildPosition += nextParent.transform.localPosition;
			}
			return currentChildPosition;
		}
	
		private static Boolean hasParent(GameObject go) {
			return go.transform.parent != null ? true : false;
		}
	
		public static Vector3 getChildScaleInParent(GameObject parent, GameObject child) {
			Vector3 currentChildScale = child.transform.localScale;
			
			GameObject nextParent = child.transform.parent.gameObject;
			while(nextParent != null && !nextParent.Equals(parent)) {
				currentChildScale += nextParent.transform.localScale;
				nextParent = nextParent.transform.parent.gameObject;
			}
				
			currentChildScale += nextParent.transform.localScale;
			
			return currentChildScale;
		}
		
		public static string prepareFilePath(string originalFilePath) {
			string filePath = originalFilePath;
			if(!filePath.StartsWith("file://") && !filePath.StartsWith("jar:")) {
				filePath = "file://" + filePath;
			}
			return filePath;
		}
	
		public static bool BoolFromString(string boolValue) {
			bool res = false;
			if(boolValue != null) {
				// Only the exact strings True or 1 give true; lowercase true gives false.
				res = boolValue.Equals("True") || boolValue.Equals("1") ? true : false;
			}
			return res;
		}
	
		public static bool resultIsValid(ArrayList result) {
			// False for null or empty lists.
			return result != null && result.Count > 0 ? true : false;
		}
		
		
		/// <summary>
		/// Helper function until https://fogbugz.unity3d.com/default.asp?427361_ubjcne3jdp300qnj gets fixed
		/// </summary>
		/// <returns>
		/// The texture2D.
		/// </returns>
		/// <param name='aBaseTexture'>
		/// A base texture.
		/// </param>
		public static Texture2D CopyTexture2D(Texture2D aBaseTexture) {
			// Create TextureSize Texture in RGBA32 Format
			int aWidth = aBaseTexture.width;
			int aHeight = aBaseTexture.height;
			// The copy is RGBA32 without mipmaps, whatever the source format; GetPixels needs a
			// readable source.
			Texture2D aTexture = new Texture2D(aWidth,aHeight,TextureFormat.RGBA32,false);
		
			// Get Base Textures Pixels
			Color[] baseTexturePixels = aBaseTexture.GetPixels();
			Color[] aPixels = new Color[baseTexturePixels.Length];
			for (int i=0, length = baseTexturePixels.Length; i<length; i++) {
				aPixels[i] = baseTexturePixels[i];
			}
			
			// Apply Pixels to New Texture
			aTexture.SetPixels(aPixels); 
			aTexture.Apply(false);
		
			// Return New Alpha Texture
			return aTexture;
		}
		
		/// <summary>
		/// A view port wider than the screen fills its width, otherwise its height: 2:1 on 1024x768
		/// gives 1024x512, and 1:1 gives 768x768.
		/// </summary>
		public static Vector2 calculatePagePixelWidthAndHeight(Vector2 viewPortSize) {
			float aspectratioOfBook = viewPortSize.x / viewPortSize.y;
			float aspectratioOfScreen = (float)Screen.width / (float)Screen.height;
			Vector2 pageSizeInPixels = new Vector2();
			if(aspectratioOfBook > aspectratioOfScreen) {
				pageSizeInPixels.x = Screen.width;
				pageSizeInPixels.y = pageSizeInPixels.x / aspectratioOfBook;
			} else {
				pageSizeInPixels.y =  Screen.height;
				pageSizeInPixels.x = pageSizeInPixels.y * aspectratioOfBook;
			}
			return pageSizeInPixels ;
		}
		
		
		public static string GetBookFolderNameForBookPath(string path) {
			// Splits only on '/' and needs more than three parts: /a/b/c/book.xml gives c, while
			// a/b/c.xml gives null.
			string[] pathParts = path.Split(Path.AltDirectorySeparatorChar);
			if(pathParts.Length > 3) {
				return pathParts[pathParts.Length - 2];
			}
			
			return null;
		}
		
		
		public static AnimationCurve GetSinusAnimationCurve(float repeatCount) {
			
			// The animation time seems to be scaled from -0.2 to +0.2. To get both half cycles
			// of the sinus curve from 0<->1, we have to scale it as well. Therefore 1 / repeatCount and thenfter
			// divide that by 2 (since we don't need 2 full cycles)
		    float stepWidth = 1f / repeatCount;
		    // Example: repeatCount 2 gives step 0.25 and keys at 0, 0.25, 0.5, 0.75, 1 with values
		    // 0, 1, 0, 1, 0.
		    stepWidth /= 2;
		
		    AnimationCurve animCurve = new AnimationCurve();
		    // We need twice the repeat count steps to have x cycles from 0-1
		    for (int i=0; i<=repeatCount*2; i++) {
		        float sinusValue = (float)Math.Abs(Math.Sin((Math.PI / 2d) * i)); // Get the next sinusvalue between 0-1 (abs() to be sure)
		        animCurve.AddKey(new Keyframe(stepWidth * i, sinusValue, 0, 0));
		    }
		
		    return animCurve;
		}
		
		public static AnimationCurve GetSimpleAnimationCurve() {
		    AnimationCurve animCurve = new AnimationCurve();
		    // Zero tangents make this curve ease in and out from (0,0) to (1,1).
		    animCurve.AddKey(new Keyframe(0, 0, 0, 0));
		    animCurve.AddKey(new Keyframe(1, 1, 0, 0));
		    return animCurve;
		}
		
		public static AnimationCurve GetEaseInOutAnimationCurve() {
		    // Tangents of 1 match the slope between the keys, so this curve is a straight line
		    // from (0,0) to (1,1).
		    AnimationCurve animCurve = new AnimationCurve(
		        new Keyframe(0.0f, 0.0f, 0.0f, 1.0f),
		        new Keyframe(1.0f, 1.0f, 1.0f, 0.0f)
		    );
		    return animCurve;
		}
		
		public static void DumpList<T>(List<T> list)
		{
			TBLog.LogInfo("------ List Dump ------");
			foreach(T item in list)
			{
				// A null item throws, since ToString is called on it.
				TBLog.LogInfo(item.ToString());
			}
			TBLog.LogInfo("-----------------------");
		}
		
		public static string ListToString<T>(List<T> list)
		{
			string ret = string.Empty;
			foreach(T item in list)
			{
				// Every item ends with a newline; an empty list gives an empty string.
				ret += item.ToString() + "\n";
			}
		
			return ret;
		}
		
		/// <summary>
		/// Gets the difference between two List
		/// </summary>
		/// <param name="referenceList"></param>
		/// <param name="list"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static List<T> ListDifference<T>(List<T> referenceList, List<T> list)
		{
			List<T> ret = new List<T>();
			foreach(T item in list)
			{
				// Keeps the items of list missing from referenceList, in order and with repeats:
				// [1,2] and [2,3,3] give [3,3].
				if(!referenceList.Contains(item))
				{
					ret.Add(item);
				}
			}
			
			return ret;
		}
		
		public static string ListAsString<T>(List<T> list)
		{
			string ret = string.Empty;
			foreach(T item in list)
			{
				ret += item.ToString() + "\n";
			}
		
			return ret;
		}
		
		public static Vector3 GetOnGUIScale()
		{
			float referenceLineWidth = 10f;
			float referenceFontSize = 132f;
			
			float diagonalResolutionWith = (float)Math.Sqrt(Math.Pow(Screen.width, 2) + Math.Pow(Screen.height, 2));
			float pixelPerReferenceLineWidth = diagonalResolutionWith / referenceLineWidth;
			// A zero screen size falls back to referenceFontSize, giving scale 1. A 1024x768 screen
			// gives 1280 / 10 / 132 ≈ 0.970.
			float referenceDotPerInchPixelToResolutionRelation = pixelPerReferenceLineWidth>0f?pixelPerReferenceLineWidth:referenceFontSize;
			
			return Vector3.one * (referenceDotPerInchPixelToResolutionRelation / referenceFontSize);
		}
		
		// round the specified value up to the next even number (e.g. roundToNextEvenNumber(1.4) == 2)
		public static float roundToNextEvenNumber(float value) {
			// Even values stay: 4 gives 4, 3 gives 4, and 4.1 gives 6.
			return Mathf.Ceil(value / 2) * 2;
		}
		
		public static string RemoveNewLines(string value)
		{
			return value.Replace("\n", string.Empty);
		}
		
		public static string ReplaceBreaksWithNewLines(string value)
		{
			// Matches <br/> or [br/] with any spaces before the slash; a bare <br> is kept.
			return Regex.Replace(value, @"(<br */>)|(\[br */\])", "\n");
		}
		
		public static string ReplaceLanguageCodesWithFullLanguageNames(string languageCodesStr)
		{
			foreach(string languageCode in TBConst.LANGUAGE_CODES_FULL_LANGUEGE_NAME_MAPPING.Keys)
			{
				// This is plain substring replacement applied key by key, so later codes also act
				// on names inserted earlier.
				languageCodesStr = languageCodesStr.Replace(languageCode, TBConst.LANGUAGE_CODES_FULL_LANGUEGE_NAME_MAPPING[languageCode]);
			}
			return languageCodesStr;
		}
	}
}
