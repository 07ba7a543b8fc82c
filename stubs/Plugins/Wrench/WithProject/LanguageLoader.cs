// Stand-in for Wrench's LanguageLoader: finds the text of a language group and builds its LanguageSet.
using UnityEngine;

namespace Wrench
{
	/// <summary>
	/// Loads group files from Resources: &lt;Folder&gt;/&lt;code&gt;/&lt;group&gt; (a TextAsset, e.g. .xml or .txt,
	/// in the form LanguageElement reads). A missing file gives null.
	/// </summary>
	public class LanguageLoader
	{
		public string Folder = "Languages";

		public virtual LanguageSet GetGroup(string group, string code)
		{
			TextAsset asset = Resources.Load(Folder + "/" + code + "/" + group, typeof(TextAsset)) as TextAsset;
			if (asset == null)
				return null;
			LanguageSet set = new LanguageSet(asset.text, group);
			set.Loader = this;
			if (set.Code == null)
				set.Code = code;
			return set;
		}
	}
}
