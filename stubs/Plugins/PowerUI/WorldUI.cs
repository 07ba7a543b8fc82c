// Stand-in for PowerUI's WorldUI, its document and Element: keeps the HTML it is given and estimates content sizes.
using System;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;
using Wrench;

namespace PowerUI
{
	/// <summary>An HTML view placed in the scene on its own GameObject; nothing is rendered.</summary>
	public class WorldUI
	{
		public GameObject gameObject;
		public Transform transform;
		public int pixelWidth, pixelHeight;
		public FilterMode TextFilterMode = FilterMode.Bilinear;
		public int BaseDepth;
		public readonly Document document;

		static readonly System.Collections.Generic.Dictionary<GameObject, WorldUI> views = new System.Collections.Generic.Dictionary<GameObject, WorldUI>();

		public WorldUI(string name)
		{
			gameObject = new GameObject(name);
			transform = gameObject.transform;
			document = new Document(this);
			views[gameObject] = this;
		}

		/// <summary>The view on that object, for the player's screen; null if none.</summary>
		public static WorldUI ForObject(GameObject go)
		{
			WorldUI view;
			return go != null && views.TryGetValue(go, out view) ? view : null;
		}

		public void SetDimensions(int width, int height)
		{
			pixelWidth = width;
			pixelHeight = height;
		}

		public void RenderWithCamera(int layer)
		{
			gameObject.layer = layer;
		}
	}

	public class Document
	{
		public readonly WorldUI view;
		public readonly Element body;

		public Document(WorldUI view)
		{
			this.view = view;
			body = new Element(this, string.Empty);
		}

		/// <summary>A new Element over the inner markup of the first tag in the body with this id; null if none.</summary>
		public Element getElementById(string id)
		{
			MLLexer lexer = new MLLexer(body.innerHTML);
			string name, value;
			System.Collections.Generic.Dictionary<string, string> attrs;
			bool closing, selfClosing;
			while (lexer.ReadTag(out name, out attrs, out closing, out selfClosing))
			{
				if (!closing && attrs.TryGetValue("id", out value) && value == id)
					return new Element(this, selfClosing ? string.Empty : lexer.ReadUntilClose(name));
			}
			return null;
		}
	}

	/// <summary>
	/// Content sizes are an estimate: the width of the view, and lines of text at UI.FontSize × resolution
	/// (half a font size per character, 1.25 font sizes per line), a new line at each block tag.
	/// </summary>
	public class Element
	{
		static readonly Regex BlockTag = new Regex(@"<\s*/?\s*(?:br|p|div|h[1-6]|li|ul|ol|tr|table|hr|blockquote)\b[^>]*>", RegexOptions.IgnoreCase);
		static readonly Regex AnyTag = new Regex("<[^>]*>");
		static readonly Regex Space = new Regex(@"\s+");

		readonly Document document;
		public string innerHTML;

		public Element(Document document, string html)
		{
			this.document = document;
			innerHTML = html;
		}

		public int contentWidth
		{
			get { return document.view.pixelWidth; }
		}

		public int contentHeight
		{
			get
			{
				float font = UI.FontSize * (UI.Resolution == null ? 1f : UI.Resolution.Ratio);
				int perLine = Math.Max(1, (int)(Math.Max(1, document.view.pixelWidth) / (font * 0.5f)));
				int lines = 0;
				foreach (string block in BlockTag.Split(innerHTML ?? string.Empty))
				{
					string text = Space.Replace(WebUtility.HtmlDecode(AnyTag.Replace(block, " ")), " ").Trim();
					if (text.Length > 0)
						lines += (text.Length + perLine - 1) / perLine;
				}
				return (int)Math.Ceiling(lines * font * 1.25f);
			}
		}
	}
}
