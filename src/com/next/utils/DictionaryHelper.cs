/*
 * Static helpers for generic dictionaries: merging two into a new dictionary, copying out the
 * values, and rendering the pairs as one string or as log lines.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace com.next.utils
{
	public static class DictionaryHelper
	{
		public static Dictionary<K, V> Merge<K, V>(Dictionary<K, V> dict1, Dictionary<K, V> dict2)
		{
			// Neither input is changed, and dict2 wins on shared keys. For example, {a:1,b:2}
			// merged with {b:3} gives {a:1,b:3}.
			Dictionary<K, V> merge = new Dictionary<K, V>(dict1);
			foreach (KeyValuePair<K,V> item in dict2)
				merge[item.Key] = item.Value;
			return merge;
		}

		public static List<V> GetListFromDictionary<K, V>(Dictionary<K, V> dictionary)
		{
			List<V> result = new List<V>();
			foreach(var item in dictionary.Values)
			{
				result.Add(item);
			}
			return result;
		}

		public static string DumpToString<K, V>(Dictionary<K, V> dictionaryToDump)
		{
			// Produces output like "{a: 1 b: 3 }", with a space after every pair.
			var sb = new StringBuilder("{");
		    foreach (var kvp in dictionaryToDump)
		        sb.Append(kvp.Key + ": " + kvp.Value + " ");
		    sb.Append("}");
		    return sb.ToString();
		}

		public static void Dump<K, V>(Dictionary<K, V> dictionaryToDump)
		{
			foreach (var kvp in dictionaryToDump)
		        TBLog.LogInfo(kvp.Key + ": " + kvp.Value);
		}
	}
}
