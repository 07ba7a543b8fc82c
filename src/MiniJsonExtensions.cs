using System.Collections.Generic;
using MiniJSON;

/*
 * Extension methods for converting JSON to Dictionaries and lists and the other way around.
 */
public static class MiniJsonExtensions
{
	public static string toJson(this Dictionary<string, object> obj)
	{
		return Json.Serialize(obj);
	}

	/// <summary>
	/// Direct casts: JSON whose top level is another type throws InvalidCastException.
	/// </summary>
	public static List<object> listFromJson(this string json)
	{
		return (List<object>) Json.Deserialize(json);
	}

	public static Dictionary<string, object> dictionaryFromJson(this string json)
	{
		return (Dictionary<string, object>) Json.Deserialize(json);
	}

	/// <summary>
	/// The cast only matches what MiniJSON builds when K is string and V is object.
	/// </summary>
	public static Dictionary<K, V> dictionaryFromJson<K,V>(this string json)
	{
    	return (Dictionary<K,V>)Json.Deserialize(json);
	}
}
