// Stand-in for Wrench's MLLexer (PowerUI's markup reader): walks tags of an XML/HTML-like text.
using System;
using System.Collections.Generic;

namespace Wrench
{
	/// <summary>
	/// A cursor over markup. ReadTag finds the next tag (skipping text, &lt;!-- comments --&gt;, &lt;!...&gt; and
	/// &lt;?...?&gt;); attribute names are lower-cased, values may be in '', "" or bare.
	/// </summary>
	public class MLLexer
	{
		public readonly string Text;
		public int Position;
		// Where the '<' of the tag last read by ReadTag is.
		int tagStart;

		public MLLexer(string text)
		{
			Text = text ?? string.Empty;
		}

		public bool ReadTag(out string name, out Dictionary<string, string> attributes, out bool closing, out bool selfClosing)
		{
			name = null;
			attributes = new Dictionary<string, string>();
			closing = selfClosing = false;
			while (true)
			{
				int lt = Text.IndexOf('<', Position);
				if (lt < 0 || lt + 1 >= Text.Length)
				{
					Position = Text.Length;
					return false;
				}
				tagStart = lt;
				Position = lt + 1;
				char c = Text[Position];
				if (c == '!' || c == '?')
				{
					string end = Text.Substring(Position).StartsWith("!--") ? "-->" : ">";
					int e = Text.IndexOf(end, Position, StringComparison.Ordinal);
					Position = e < 0 ? Text.Length : e + end.Length;
					continue;
				}
				break;
			}
			if (Text[Position] == '/')
			{
				closing = true;
				Position++;
			}
			name = ReadName().ToLowerInvariant();
			while (Position < Text.Length)
			{
				SkipSpace();
				if (Position >= Text.Length)
					break;
				char c = Text[Position];
				if (c == '>') { Position++; break; }
				if (c == '/') { selfClosing = true; Position++; continue; }
				string attr = ReadName();
				if (attr.Length == 0) { Position++; continue; }
				SkipSpace();
				string value = string.Empty;
				if (Position < Text.Length && Text[Position] == '=')
				{
					Position++;
					SkipSpace();
					value = ReadValue();
				}
				attributes[attr.ToLowerInvariant()] = value;
			}
			return true;
		}

		/// <summary>
		/// The raw markup up to the &lt;/tag&gt; that closes the tag just read (same-named tags inside are
		/// counted), leaving the cursor after it. Without a closing tag, the rest of the text.
		/// </summary>
		public string ReadUntilClose(string tag)
		{
			int start = Position, depth = 1;
			string name;
			Dictionary<string, string> attrs;
			bool closing, selfClosing;
			while (true)
			{
				if (!ReadTag(out name, out attrs, out closing, out selfClosing))
					return Text.Substring(start);
				if (name != tag || selfClosing)
					continue;
				depth += closing ? -1 : 1;
				if (depth == 0)
					return Text.Substring(start, tagStart - start);
			}
		}

		void SkipSpace()
		{
			while (Position < Text.Length && char.IsWhiteSpace(Text[Position]))
				Position++;
		}

		string ReadName()
		{
			int s = Position;
			while (Position < Text.Length && !char.IsWhiteSpace(Text[Position]) && "=/>'\"".IndexOf(Text[Position]) < 0)
				Position++;
			return Text.Substring(s, Position - s);
		}

		string ReadValue()
		{
			if (Position < Text.Length && (Text[Position] == '"' || Text[Position] == '\''))
			{
				char q = Text[Position++];
				int e = Text.IndexOf(q, Position);
				if (e < 0) e = Text.Length;
				string v = Text.Substring(Position, e - Position);
				Position = Math.Min(Text.Length, e + 1);
				return v;
			}
			int s = Position;
			while (Position < Text.Length && !char.IsWhiteSpace(Text[Position]) && Text[Position] != '>')
				Position++;
			return Text.Substring(s, Position - s);
		}
	}
}
