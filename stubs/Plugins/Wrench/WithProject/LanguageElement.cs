// Stand-in for Wrench's LanguageElement: reads a language file's markup into a LanguageSet.
using System.Collections.Generic;

namespace Wrench
{
	/// <summary>
	/// The language file form this stand-in reads:
	/// <code>
	/// &lt;language name="English" code="en" leftwards="false"&gt;
	///   &lt;greeting&gt;Hello&lt;/greeting&gt;              (the tag names the key)
	///   &lt;var name="menu.start"&gt;Start&lt;/var&gt;      (or a var tag with a name)
	///   &lt;empty/&gt;                                  (an empty value)
	/// &lt;/language&gt;
	/// </code>
	/// The language tag is optional and sets Name, Code and GoesLeftwards when its attributes are there.
	/// A value is the raw inner markup, trimmed, so it may hold HTML.
	/// </summary>
	public class LanguageElement
	{
		public LanguageElement(LanguageSet parent, MLLexer lexer)
		{
			string name;
			Dictionary<string, string> attrs;
			bool closing, selfClosing;
			while (lexer.ReadTag(out name, out attrs, out closing, out selfClosing))
			{
				if (closing || name.Length == 0)
					continue;
				string value;
				if (name == "language")
				{
					if (attrs.TryGetValue("name", out value)) parent.Name = value;
					if (attrs.TryGetValue("code", out value)) parent.Code = value;
					if (attrs.TryGetValue("leftwards", out value) || attrs.TryGetValue("goesleftwards", out value))
						parent.GoesLeftwards = value == "" || value.ToLowerInvariant() == "true";
					continue;
				}
				string key = name;
				if (name == "var" && attrs.TryGetValue("name", out value))
					key = value;
				parent.SetValue(key, selfClosing ? string.Empty : lexer.ReadUntilClose(name).Trim());
			}
		}
	}
}
