using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's own language store for UILocalizeX: languages are TextAssets named after their code
/// ("de", "en", "cn") with one "key = value" line per key. Setting currentLanguage sends
/// OnLocalize(LocalizationX) to every UI root.
/// </summary>
public class LocalizationX : MonoBehaviour
{
	static LocalizationX mInstance;

	List<TextAsset> languages = new List<TextAsset>();
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	/// <summary>
	/// The one in the scene, else a new one on its own object.
	/// </summary>
	public static LocalizationX instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType(typeof(LocalizationX)) as LocalizationX;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_LocalizationX");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<LocalizationX>();
				}
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Setting a language loads its TextAsset (an unknown one leaves the table empty, so Get
	/// answers the keys) and localizes every UI root again.
	/// </summary>
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			Load();
			UIRoot.Broadcast("OnLocalize", this);
		}
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	public void AddLanguages(TextAsset[] assets)
	{
		if (assets == null) return;
		foreach (TextAsset asset in assets)
			if (asset != null && !languages.Contains(asset)) languages.Add(asset);
		if (mDictionary.Count == 0 && mLanguage != null) Load();
	}

	public void RemoveLanguages(TextAsset[] assets)
	{
		if (assets == null) return;
		foreach (TextAsset asset in assets) languages.Remove(asset);
	}

	/// <summary>
	/// The text of the key in the current language; the key itself when it has none.
	/// </summary>
	public string Get(string key)
	{
		string value;
		return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
	}

	void Load()
	{
		mDictionary.Clear();
		foreach (TextAsset asset in languages)
		{
			if (asset.name != mLanguage) continue;
			foreach (string line in asset.text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq <= 0 || line.TrimStart().StartsWith("//")) continue;
				mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
		}
	}
}
