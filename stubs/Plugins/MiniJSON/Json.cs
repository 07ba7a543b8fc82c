// Stand-in for the MiniJSON script (namespace MiniJSON): Json.Deserialize/Serialize over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Objects come back as Dictionary&lt;string,object&gt;, arrays as List&lt;object&gt;, whole numbers as long,
	/// other numbers as double, then string, bool and null. Text that is not JSON gives null.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				// Comments in the text are skipped here. MiniJSON's own parser treats a comment as
				// an unknown token, so such text gives null there.
				using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
					return ToObject(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
					dict[p.Name] = ToObject(p.Value);
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(ToObject(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				string raw = e.GetRawText();
				long l;
				if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
					return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>Dictionaries, lists, strings, chars, bools, numbers and null; anything else is written as its ToString().</summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(w, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null) { w.WriteNullValue(); return; }
			if (value is string) { w.WriteStringValue((string)value); return; }
			if (value is char) { w.WriteStringValue(value.ToString()); return; }
			if (value is bool) { w.WriteBooleanValue((bool)value); return; }
			IDictionary dict = value as IDictionary;
			if (dict != null)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				return;
			}
			IList list = value as IList;
			if (list != null)
			{
				w.WriteStartArray();
				foreach (object item in list)
					Write(w, item);
				w.WriteEndArray();
				return;
			}
			if (value is float) { w.WriteNumberValue((float)value); return; }
			if (value is double) { w.WriteNumberValue((double)value); return; }
			if (value is decimal) { w.WriteNumberValue((decimal)value); return; }
			if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
			{
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is ulong) { w.WriteNumberValue((ulong)value); return; }
			w.WriteStringValue(value.ToString());
		}
	}
}
