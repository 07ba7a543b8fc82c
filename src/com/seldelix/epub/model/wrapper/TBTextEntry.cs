/*
 * Builds the plain text of one text block piece by piece, joining appended pieces with single
 * spaces and allowing explicit line breaks. It also records the character range of each
 * highlightable word so that word can be found again by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace com.seldelix.epub.model.wrapper
{
    public class TBTextEntry
    {
		public string ID;

		/// <summary>
		/// Starts empty rather than null, so the length and last-character checks work before
		/// anything is appended.
		/// </summary>
		private string textSource = string.Empty;
        public NGUIText.Alignment TextAlign = NGUIText.Alignment.Left; //Can be too: Center, Right

		public string _textFontFamily = "optima";
        public int TextSize = 20;
        public string TextColor = "#000000ff";
        public string WordHighlightColor;
        public float LineHeight = 33.7f;
		public float VisibleScrollLines;
		/// <summary>
		/// Maps a word id to a pair where x is the start index and y is the end index, exclusive,
		/// in the text.
		/// </summary>
		private Dictionary<string,UnityEngine.Vector2> _highWordPositions = 
			new Dictionary<string,UnityEngine.Vector2>();

		public TBTextEntry(){
		}
		
		public string Text {
			get{ return textSource;}
		}
		
		public string TextFontFamily {
			get{return _textFontFamily;}
			set{_textFontFamily = value;}
		}

		/// <summary>
		/// Trims spaces, tabs and newlines from both ends and ignores input that is then blank. A
		/// separating space is added unless the text is empty or already ends in a newline.
		/// </summary>
		public void ApendPlaneText(string planeText)
		{
			char[] whiteSpaces = {' ', '\t', '\n'};
			planeText = planeText.Trim(whiteSpaces);
			if(!StringExtensions.IsNullOrWhiteSpace(planeText)){
				if(!System.String.IsNullOrEmpty(textSource)){
					if(!textSource[textSource.Length - 1].Equals('\n'))
					{
						textSource += " ";
					}
				}
				textSource += planeText;	
			}
		}

		/// <summary>
		/// Does nothing while the text is blank, so a block never starts with a line break.
		/// Trailing spaces and tabs are removed before the newline is added.
		/// </summary>
		public void ApendNewLine()
		{
			if(StringExtensions.IsNullOrWhiteSpace(textSource)){return;}
			char[] whiteSpaces = {' ', '\t'};
			textSource = textSource.TrimEnd(whiteSpaces);
			textSource += "\n";
		}

		/**
		* @number: startWordPosition end EndWordPosition;
		*/
		public void ApendWHText(string wordId, string highlightedText)
		{
			int startWordPosition = 0;
			int EndWordPosition = 0;

			// The start is read before appending, so it includes any separator space. After
			// "Hello", appending "world" records 5 to 11, covering " world".
			startWordPosition = textSource.Length;
			this.ApendPlaneText(highlightedText);
			EndWordPosition = (textSource.Length);
			// Dictionary.Add throws if the same word id is recorded twice.
			_highWordPositions.Add(wordId, new UnityEngine.Vector2(startWordPosition,EndWordPosition));
		}

		/**
		* @number: startWordPosition end EndWordPosition;
		*/
		public Vector2 getHWPositionById(string wordId)
		{
			Vector2 number;
			number = new UnityEngine.Vector2();
			// An unknown id yields (0, 0).
			if(_highWordPositions.ContainsKey(wordId))
			{
				number = _highWordPositions[wordId];
			}
			return number;
		}
	}
}
