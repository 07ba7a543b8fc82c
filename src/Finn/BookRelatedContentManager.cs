/*
 * Loads a book identifier once from a text file in streaming assets and maps it to one of three
 * books. The id is static, so the first instance to start reads the file and later instances skip
 * the load. GetCurrentBook reads that cached, lower-cased value.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Finn;
using com.seldelix.reader.core;

using System.Collections.Generic;

namespace Finn
{
	public class BookRelatedContentManager : MonoBehaviour
	{
		static string bookId;

		IEnumerator Start()
		{
			if (string.IsNullOrEmpty(bookId))
			{
				var filePath = Application.streamingAssetsPath + "/BookId.txt";
				Debug.Log("file path is " + filePath);
				// Paths with a scheme, as on Android where streaming assets sit inside the
				// package, cannot be read through File, so WWW fetches them instead.
				if (filePath.Contains("://"))
				{
					var www = new WWW(filePath);
					yield return www;
					bookId = www.text.ToLower();
					
				}
				else
				{
					bookId = File.ReadAllText(filePath).ToLower();
				}
				Debug.Log("book id is " + bookId);
			}
		}		

		public static FinnBook GetCurrentBook()
		{
			//			bookID: dragon, pirates or jungle
			
			Debug.Log("GetCurrentBook will return " + bookId);
			
			if (bookId.Contains("dragon"))
			{
				return FinnBook.Dragon;
			}
			if (bookId.Contains("pirates"))
			{
				return FinnBook.Pirates;
			}
			if (bookId.Contains("jungle"))
			{
				return FinnBook.Jungle;
			}
			
			// if book id is wrong provide fallback 
			return FinnBook.Dragon;
		}
	}
}
