// Stand-in for NGUI's Localization: languages from Assets/Resources. "Localization" (a CSV TextAsset: first row KEY,<language>...; one row per key; quoted fields may hold commas, "" and line breaks), else one TextAsset per language named after it with "key = value" lines. Get looks a key up in the current language.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static bool mLoaded;
	static string mRoot;
	static string[] mLanguages;
	static Dictionary<string, string[]> mTable = new Dictionary<string, string[]>();
	static Dictionary<string, string> mOld = new Dictionary<string, string>();
	static int mColumn = -1;
	static string mLanguage;

	/// <summary>The languages of the CSV's first row; null without a CSV.</summary>
	public static string[] knownLanguages { get { Load(); return mLanguages; } }

	/// <summary>The current language: the one saved in PlayerPrefs "Language", else the first known. Setting it loads it, saves it and sends OnLocalize to every UI root.</summary>
	public static string language
	{
		get
		{
			Load();
			if (mLanguage == null)
			{
				string saved = PlayerPrefs.GetString("Language", mLanguages != null && mLanguages.Length > 0 ? mLanguages[0] : "English");
				Select(saved);
			}
			return mLanguage;
		}
		set
		{
			Load();
			if (mLanguage == value) return;
			Select(value);
			PlayerPrefs.SetString("Language", value);
			UIRoot.Broadcast("OnLocalize");
		}
	}

	/// <summary>The text of the key in the current language; the key itself when missing.</summary>
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return key;
		string lang = language;
		string[] row;
		if (mColumn >= 0 && mTable.TryGetValue(key, out row) && mColumn < row.Length && !string.IsNullOrEmpty(row[mColumn])) return row[mColumn];
		string val;
		if (mOld.TryGetValue(key, out val)) return val;
		return key;
	}

	public static bool Exists(string key) { return Get(key) != key; }

	static void Select(string lang)
	{
		mLanguage = lang;
		mColumn = mLanguages != null ? System.Array.IndexOf(mLanguages, lang) : -1;
		mOld.Clear();
		if (mColumn >= 0 || string.IsNullOrEmpty(lang)) return;
		TextAsset asset = Resources.Load(lang, typeof(TextAsset)) as TextAsset;
		if (asset == null) return;
		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.TrimStart().StartsWith("//")) continue;
			mOld[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	/// <summary>Reads the CSV once per project folder (a test may point Application.dataPath elsewhere).</summary>
	static void Load()
	{
		if (mLoaded && mRoot == Application.dataPath) return;
		mLoaded = true;
		mRoot = Application.dataPath;
		mLanguages = null;
		mTable.Clear();
		mLanguage = null;
		mColumn = -1;
		TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (asset == null) return;
		List<List<string>> rows = ParseCsv(asset.text);
		if (rows.Count == 0 || rows[0].Count < 2) return;
		mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int i = 1; i < rows.Count; ++i)
			if (rows[i].Count > 1 && rows[i][0].Length > 0) mTable[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
	}

	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') cell.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); ++i; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(cell.ToString()); cell.Length = 0; }
			else if (c == '\n') { row.Add(cell.ToString()); cell.Length = 0; rows.Add(row); row = new List<string>(); }
			else if (c != '\r') cell.Append(c);
		}
		if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
		rows.RemoveAll(r => r.Count == 1 && r[0].Length == 0);
		return rows;
	}
}
