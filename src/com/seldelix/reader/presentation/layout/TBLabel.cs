/*
 * Shows one text entry of a book page as a styled label. The constructor reads the font, size,
 * line height, alignment and colours from the text entry, loads a matching font with a default as
 * fallback, and sets up the label. Position, size and alpha changes come in through the TBNode
 * hooks. updateSize scales the label and then calls updatePosition, which offsets it by line
 * spacing and alignment. Entries with visible scroll lines get wrapped in a clipped vertical
 * scroll view once a size is known. Word highlighting rebuilds the label text with colour markup
 * around one word's character range.
 */
using System;
using UnityEngine;
using com.seldelix.epub.model.wrapper;
using Object = UnityEngine.Object;
using System.IO;
using com.seldelix.reader.utils;

namespace com.seldelix.reader.presentation.layout
{
    public class TBLabel: TBNode
    {
        /// <summary>
        /// Set from shiftTextOption in the constructor: only the value 1 turns it on.
        /// </summary>
        private bool shiftTextOneLineDown = true;
        private UILabel uiLabel;
        private bool isScrollable;
        private UIScrollView scrollView;
        private TBTextEntry textEntry;
        private NGUIText.Alignment textAlign;
        private int textSize;
        public int LineHeight;
        private string textFontFamilyName;
        private string textColor;

        /// <summary>
        /// Highlight colour used when the entry has no word highlight colour; stored without a
        /// leading character, like the values getRGBColor returns.
        /// </summary>
        private string DEFAULT_WH_COLOR = "ff0000";
        private string wordHighlightColor;


        private int lineSpace;
        private int textScrollHeight;
        private bool ignoreAnchor;
        /// <summary>
        /// Boxes are made this much larger than the node size, and updatePosition offsets right and
        /// centre aligned text so that the extra width does not move the text.
        /// </summary>
        public float increaseTextboxFactor = 1.02f;
        
        public TBLabel(int sortCounter, string id, TBTextEntry textEntry, bool ignoreAnchor, int shiftTextOption)
        {
            this.sortCounter = sortCounter;
            this.id = id;
            this.textEntry = textEntry;
            this.ignoreAnchor = ignoreAnchor;
            this.shiftTextOneLineDown = shiftTextOption == 1 ? true : false;

			// The anchor GameObject must exist before any TBNode setter runs, because the setters
			// reach it through the update hooks.
			this.anchor = new GameObject(id);			  
            this.uiLabel = NGUITools.AddWidget<UILabel>(this.anchor);

            this.textSize = textEntry.TextSize;
            this.LineHeight = (int)textEntry.LineHeight;
			this.textAlign = textEntry.TextAlign;
            this.textFontFamilyName = textEntry.TextFontFamily;
            // getRGBColor needs a colour string of at least seven characters, otherwise Substring
            // throws.
            this.textColor = getRGBColor(textEntry.TextColor);

            if (textEntry.WordHighlightColor.IsNullOrEmpty())
            {
                this.wordHighlightColor = DEFAULT_WH_COLOR;
            }
            else
            {
                this.wordHighlightColor = getRGBColor(textEntry.WordHighlightColor);
            }
            
            // Extra space between lines; for example line height 30 and text size 24 give a
            // spacing of 6.
            this.lineSpace = this.LineHeight - this.textSize;

            this.isScrollable = textEntry.VisibleScrollLines > 0;
            this.textScrollHeight = getScrollHeight(textEntry.VisibleScrollLines);

            this.uiLabel.trueTypeFont = this.loadTTFFont(this.textFontFamilyName);
            // Overwritten by UnhighlightAllWords at the end of the constructor, which adds the
            // colour prefix.
            this.uiLabel.text = textEntry.Text;
            this.uiLabel.fontSize = this.textSize;
            this.uiLabel.spacingY = this.lineSpace;
            this.uiLabel.transform.localScale = Vector3.one;
            this.uiLabel.color = Color.white;
            this.uiLabel.name = id + "'s Label";
            this.uiLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            this.uiLabel.keepCrispWhenShrunk = UILabel.Crispness.Always;
			this.uiLabel.alignment = textAlign;
			this.uiLabel.pivot = UIWidget.Pivot.TopLeft;

            this.UnhighlightAllWords();
        }

        public bool hasHighlightedWord { get; private set; }

        /// <summary>
        /// Runs at the end of every updateSize. The scroll view is created only once, and later
        /// calls only reconfigure it and the clip region for the current Size.
        /// </summary>
        private void makeTBLabelScrollable()
        {
            if (!String.IsNullOrEmpty(this.uiLabel.text) && isScrollable)
            {
                if (this.scrollView == null)
                {
                    this.scrollView = NGUITools.AddChild<UIScrollView>(this.anchor);
                    this.uiLabel.gameObject.transform.parent = this.scrollView.transform;
                }
                
                this.scrollView.panel.depth = sortCounter;
                this.scrollView.disableDragIfFits = true;
                this.scrollView.movement = UIScrollView.Movement.Vertical;
                this.scrollView.panel.clipping = UIDrawCall.Clipping.SoftClip;
                this.scrollView.panel.clipSoftness = Vector2.zero;
                // The clip region is centred at half width and at minus half the scroll height, so
                // its top-left corner sits at the anchor origin, where the top-left pivoted label
                // starts.
                this.scrollView.panel.baseClipRegion = new Vector4(this.Size.x / 2, -(this.textScrollHeight / 2), this.Size.x, this.textScrollHeight);

                this.uiLabel.transform.GetOrAddComponent<UIDragScrollView>();
                // The label grows to the full height of its text, and the panel clips it to
                // textScrollHeight, so dragging scrolls the hidden lines into view.
                this.uiLabel.overflowMethod = UILabel.Overflow.ResizeHeight;

                NGUITools.AddWidgetCollider(this.uiLabel.gameObject);
            }
        }

		/// <summary>
		/// The end marker is inserted before the start marker so that the start index still points
		/// at the right character. For example, in "a big dog" with x=2 and y=5, the code first
		/// makes "a big[-] dog" and then "a [ff0000]big[-] dog". The result is then prefixed with
		/// the text colour tag.
		/// </summary>
		public void HighlightWordInText(string wordId)
        {      
        	Vector2 wordPosInText = textEntry.getHWPositionById(wordId);
        	string highlightMarkerForWordInText = textEntry.Text.Insert((int)wordPosInText.y, "[-]").Insert((int)wordPosInText.x, "[" + wordHighlightColor + "]");
        	this.uiLabel.text = getColoredText(highlightMarkerForWordInText, this.textColor);
            this.hasHighlightedWord = true;
		}


        public void UnhighlightAllWords()
        {
            this.uiLabel.text = getColoredText(this.textEntry.Text, this.textColor);
            this.hasHighlightedWord = false;
        }

        /// <summary>
        /// Drops the first character and keeps the next six, so "#1a2b3c" becomes "1a2b3c".
        /// </summary>
        public string getRGBColor(string textColor)
        {
            return textColor.Substring(1, 6);
        }

        /// <summary>
        /// Prepends an NGUI colour tag, so the whole text starts in that colour.
        /// </summary>
        private string getColoredText(string text, string color)
        {
            return "[" + color + "]" + text;
        }

        private float getScrollViewClippingOffset(UIWidget.Pivot pivot)
        {
            switch (pivot)
            {
                case UIWidget.Pivot.TopLeft:
                    return 0;
                case UIWidget.Pivot.Top:
                    return this.size.x / 2;
                case UIWidget.Pivot.TopRight:
                    return this.size.x;
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Whole visible lines times the line height, plus half the text size using integer
        /// division; 3.7 lines at line height 30 and size 24 give 3*30+12 = 102.
        /// </summary>
        private int getScrollHeight(float visibleScrollLines)
        {
            return (Mathf.FloorToInt(visibleScrollLines) * this.LineHeight) + (this.textSize/2);
        }
        
		protected sealed override void updatePosition()
        {                   
        	int adjustedLabelPosY = (int)this.position.y;
        	if(this.shiftTextOneLineDown) 
			{
				// Moves the text down by a full line plus the line spacing; with y=500, line
				// height 30 and size 24 this gives 464, while the other branch gives 494.
				adjustedLabelPosY -= this.LineHeight + (this.LineHeight - this.textSize);
			}else
			{
				adjustedLabelPosY -= (this.LineHeight - this.textSize);
			}

			float offSetForWidthIncrease = 0;
			if(textAlign == NGUIText.Alignment.Right)
			{
				// The factor is above 1, so this offset is negative, for example -10 for a width
				// of 500. It is subtracted below, which moves right aligned text right by the
				// extra width; centred text moves by half of that.
				offSetForWidthIncrease = this.uiLabel.width * (1 - this.increaseTextboxFactor);
			}else if(textAlign == NGUIText.Alignment.Center)
			{
				offSetForWidthIncrease = this.uiLabel.width * ((1 - this.increaseTextboxFactor) / 2);
			}
			
			if (!this.isScrollable)
			{	
				anchor.transform.localPosition = new Vector3(Mathf.RoundToInt(this.position.x), adjustedLabelPosY, 0);
				this.uiLabel.transform.localPosition = new Vector3(-this.anchorPoint.x * this.size.x - offSetForWidthIncrease, -this.anchorPoint.y * this.size.y, 0f);
			} else
			{
				// Adds the line spacing back, taken from the entry's own values, and lets the
				// label sit at the anchor origin inside the scroll view.
				anchor.transform.localPosition = new Vector3(Mathf.RoundToInt(this.position.x), Mathf.RoundToInt(adjustedLabelPosY + (textEntry.LineHeight-textEntry.TextSize)), 0);
				this.uiLabel.transform.localPosition = Vector3.zero;
			}
			
			this.uiLabel.depth = ZOrder;
        }

        protected sealed override void updateSize()
        {   
            // Uses the larger of the two scale axes, divided by the factor. For example, scale
            // (2.04, 1) gives 2, and a 400x200 size then becomes a 816x408 label.
            float adjustedSizeForScale = Mathf.Max(this.scale.x / this.increaseTextboxFactor, this.scale.y / this.increaseTextboxFactor);
            this.uiLabel.width = (int) ((this.size.x * adjustedSizeForScale) * this.increaseTextboxFactor);
            this.uiLabel.height = (int) ((this.size.y * adjustedSizeForScale) * this.increaseTextboxFactor);
            // Called before the anchor is scaled and before the scroll view is set up.
            // updatePosition uses the new label width for its alignment offset.
            this.updatePosition();

            this.anchor.transform.localScale = new Vector3(adjustedSizeForScale, adjustedSizeForScale, adjustedSizeForScale);
            // Must come after the width is set, because the clip region is built from Size.
            this.makeTBLabelScrollable();
		} 

        protected sealed override void updateAlpha()
        {
            this.uiLabel.alpha = this.alpha;
        }

        public GameObject GameObject()
        {
            return anchor;
        }

        public string Text
        {
            get { return this.uiLabel.text; }
        }

        public string LabelId
        {
            get{ return this.id; }
            set { this.id = value; }
        }

        public UILabel BaseLabel
        {
            get { return this.uiLabel; }
        }

        public float LineSpace
        {
            get { return this.lineSpace; }
        }

        private Font loadTTFFont (string fontName)
        {
            // Any font name missing from the mapping becomes the default font name.
            string localFontName = mapBookFontnameToLocalFontnames(fontName);
            Font ttf = Resources.Load("Fonts" + Path.AltDirectorySeparatorChar + localFontName, typeof(Font)) as Font;
            if (ttf != null) {
				TBLog.LogWarning("load Font: " + localFontName);
                return ttf;
            } else {
				TBLog.LogWarning("Font: " + localFontName + "  not found. Load default font: optima");
                return getDefaultTTFFontForBook();
            }
        }

        private Font getDefaultTTFFontForBook()
        {
            return Resources.Load("Fonts" + Path.AltDirectorySeparatorChar + "optima", typeof(Font)) as Font;
        }

        private string mapBookFontnameToLocalFontnames(string fontName)
        {
            string defaultFontName = "optima";
            if (TBConst.FONTNAME_MAPPING_DICT.ContainsKey(fontName)) {
                return TBConst.FONTNAME_MAPPING_DICT[fontName];
            }
            return defaultFontName;
        }

        public override void Destroy()
        {
			NGUITools.Destroy(this.anchor);
			NGUITools.Destroy(this.uiLabel);
        }
		
		public void setAlignment(NGUIText.Alignment alignment)
		{
			this.textAlign = alignment;
			this.uiLabel.alignment = alignment;
		}

        public Vector2 getLabelSize()
        {
            return new Vector2(this.uiLabel.width, this.uiLabel.height);
        }

        /// <summary>
        /// Writes the transforms directly and bypasses the Position and Scale setters, so the
        /// stored fields stay as they were. A later Position or Size assignment positions the label
        /// again from those fields.
        /// </summary>
        public void SetPositionAndRescaleLabel(Vector2 position)
        {
            //scale is important for thumbnails with larger bookContentTextBlock than thumbnail screen
            this.GameObject().transform.localScale = Vector2.one;
            this.GameObject().transform.localPosition = position;
            this.uiLabel.gameObject.transform.localPosition = Vector3.zero;
        }

        public override string ToString()
        {
            return string.Format("[TBLabel: Position={0}, Size={1}, Scale={2}, AnchorPoint={3}, Rotation={4}, Alpha={5}, Text={6}, LabelId={7}]", Position, Size, Scale, AnchorPoint, Rotation, Alpha, Text, LabelId);
        }
    }
}
