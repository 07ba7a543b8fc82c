/*
 * Builds a picturebook scene model from a parsed XHTML page of an EPUB item.
 * GetModelObjectFromXMLObject copies the item's ID, number and path, and stores the book
 * orientation in a static field. It then reads the title from the head and the frame from the
 * first body div. The frame parser fills in size, region, navigation flags, textblade settings,
 * mask, style and background image. It then hands off to the overlay parser, which turns each
 * classed child div into an image or text overlay filed under a language key. A missing head, body
 * or frame div raises NMError.
 */
using System.IO;


using com.seldelix.epub.model.wrapper;

using com.seldelix.epub.model.xml;

using com.seldelix.reader.presentation.localization;

using com.seldelix.reader.utils;

using com.next.errors;

using com.next.utils;

using System;

using System.Globalization;

using UnityEngine;



namespace com.seldelix.epub.model.inner

{
	public class TBPicturebookScene

	{

		/// <summary>
		/// Passed as the fallback for a textblade frame's maximum height when its attribute gives
		/// no usable number.
		/// </summary>
		public static  float DEFAULT_TEXTBLADE_MAX_HEIGHT = 50;

		/// <summary>
		/// Passed as the fallback for a textblade frame's scene center when its attribute gives no
		/// usable number.
		/// </summary>
		public static  float DEFAULT_TEXTBLADE_SCENE_CENTER = 50;

		

		/// <summary>
		/// Captures the word after text-align, quoted or not; for example "text-align: 'center'"
		/// and "text-align:center" both capture center.
		/// </summary>
		public static  string FONT_ALIGN_MATCH_PATTERN = "text-align\\s*:\\s*'?(\\w*)'?";

		/// <summary>
		/// Matches only a single-quoted family name, and the greedy group runs to the last single
		/// quote in the style string.
		/// </summary>
		public static  string FONT_FAMILY_MATCH_PATTERN = "font-family\\s*:\\s*'(.*)'";

		/// <summary>
		/// Matches only hex colors, so "color: #ff0000" captures #ff0000 while a named color such
		/// as red gives no match.
		/// </summary>
		public static  string FONT_COLOR_MATCH_PATTERN = "color\\s*:\\s*(#\\w*)";

		/// <summary>
		/// Only px values match; for example "line-height: 1.5em" does not match, and the entry
		/// keeps its prior line height.
		/// </summary>
		public static  string LINE_HEIGHT_MATCH_PATTERN = "line-height\\s*:\\s*([0-9]*\\.?[0-9]*)px";

		/// <summary>
		/// Captures the number before px, for example 24 from "font-size: 24px"; other units do not
		/// match.
		/// </summary>
		public static  string FONT_SIZE_MATCH_PATTERN = "font-size\\s*:\\s*([0-9]*\\.?[0-9]*)px";

		

		public TBPicturebookScene ()

		{

		}



		public string SceneID { get; set; }



		public int SceneNumber { get; set; }



		public string SceneFilePath { get; set; }



		public string SceneTitle { get; set; }



		public TBPicturebookFrame SceneFrame { get; set; }

		private static bool isTextBladeVisibleInScene;



		public override string ToString()

		{

			return string.Format("[TBPicturebookScene: SceneID={0}, SceneNumber={1}, SceneFilePath={2}, SceneTitle={3}, SceneFrame={4}]", SceneID, SceneNumber, SceneFilePath, SceneTitle, SceneFrame);

		}



		/// <summary>
		/// The orientation must be stored before the body is parsed, because parseFrame reads the
		/// static field to pick a fallback frame size. A null sceneFile or bookDetails fails at the
		/// first member access, before any NMError check runs.
		/// </summary>
		public static  TBPicturebookScene GetModelObjectFromXMLObject(TBEpubFile sceneFile, int sceneNumber, ExtendedBookDetails bookDetails, html htmlObject)

		{

			TBPicturebookScene scene = new TBPicturebookScene();

			scene.SceneID = sceneFile.ItemID != null ? sceneFile.ItemID.Trim() : null;

			scene.SceneNumber = sceneNumber;

			scene.SceneFilePath = sceneFile.ItemFilePath;

			sceneOrientation = bookDetails.BookReaderConfig.Orientation;

			parseHTMLHeader(htmlObject, scene, bookDetails.BookFullPath);

			parseHTMLBody(htmlObject, scene, bookDetails);



			return scene; 

		}



		private static void parseHTMLHeader(html htmlObject, TBPicturebookScene scene, string bookFullPath)

		{

			// bookFullPath is only checked here and is not used for the title, so a null book path
			// still stops the header parse.
			if (htmlObject != null && scene != null && bookFullPath != null)

			{

				htmlHead htmlHead = htmlObject.head;

				if (htmlHead != null)

				{

					scene.SceneTitle = htmlHead.title;

				}

				else

				{

					throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.HTML_HEAD_WAS_NULL, "parseHTMLHeader()");

				}

				

			}

			else

			{

				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.HTML_OBJ_OR_PICTUREBOOK_SCENE_WAS_NULL,  "parseHTMLHeader()");	

			}

		}



		/// <summary>
		/// Static, so every scene parse shares it, and parseFrame sees the value from the latest
		/// GetModelObjectFromXMLObject call.
		/// </summary>
		private static BookOrientation sceneOrientation;

		private static void parseHTMLBody(html htmlObject, TBPicturebookScene scene, ExtendedBookDetails bookDetails)

		{

			string function = "parseHTMLBody()";

			

			if (htmlObject != null && scene != null && bookDetails.BookFullPath != null)

			{

				htmlBody htmlBody = htmlObject.body;

				if (htmlBody != null)

				{

					htmlBodyDiv[] htmlBodys = htmlBody.div;

					if (htmlBodys != null && htmlBodys.Length > 0)

					{

						// Only the first body div becomes the scene's frame, and any later divs
						// are ignored.
						htmlBodyDiv htmlBodyDiv = htmlBodys[0];

						parseFrame(htmlBodyDiv, scene, bookDetails);

					}

					else

					{

						throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.SCENE_OBJECTS_WERE_NULL, function);	

					}

				}

				else

				{

					throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.HTML_BODY_WAS_NULL, function);	

				}

			}

			else

			{

				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.HTML_OBJ_OR_PICTUREBOOK_SCENE_WAS_NULL, function);

			}

		}



		private static void parseFrame(htmlBodyDiv frameDiv, TBPicturebookScene scene, ExtendedBookDetails bookDetails)

		{

			string function = "parseFrame()";

			

			if (frameDiv != null)

			{

				TBPicturebookFrame frame = new TBPicturebookFrame();



				frame.FrameId = frameDiv.id != null ? frameDiv.id.Trim() : null;



				// Only digit runs are taken from position, so the frame size comes from whole
				// numbers.
				frame.FrameSize = XMLUtils.GetVector2FromString(frameDiv.position, "([0-9]+)");



				if(!XMLUtils.VectorIsValid(frame.FrameSize))

				{

					// Any orientation other than Landscape falls back to the portrait size.
					if(sceneOrientation.Equals(BookOrientation.Landscape)){

						frame.FrameSize = TBConst.DEFAULT_LANDSCAPE_SCENE_SIZE;

						TBLog.LogWarning("No safezone defined, using 1024x768");

					} else {

						frame.FrameSize = TBConst.DEFAULT_PORTRAIT_SCENE_SIZE;

						TBLog.LogWarning("No safezone defined, using 768x1024");

					}

				}



				// This runs after the size fallback, so an empty or malformed region still covers
				// the final frame size from the origin.
				frame.FrameRegion = getRegionFromString(frameDiv.region, getDefaultRegionFromFrameSize(frame.FrameSize));



				// A missing or unparsable flags value keeps the frame's default, both controls visible.
				frame.NavigationControlsVisibility = XMLUtils.ConvertStrToInt(frameDiv.flags, frame.NavigationControlsVisibility);



				// Frames of books without a textblade keep their textblade properties as the frame
				// object set them.
				if (bookDetails.BookReaderConfig.IsTextbladeBook)

				{

					string numbersRegex = "(-?[0-9]+(.[0-9]+)?)";

					frame.TextbladeMaxHeight = XMLUtils.GetFloatFromString(frameDiv.textblademaxheight, numbersRegex, DEFAULT_TEXTBLADE_MAX_HEIGHT);

					frame.TextbladeSceneCenter = XMLUtils.GetFloatFromString(frameDiv.textbladescenecenter, numbersRegex, DEFAULT_TEXTBLADE_SCENE_CENTER);



					frame.TextbladeIsVisible = XMLUtils.GetBoolFromString(frameDiv.textbladeisvisible, true);

					isTextBladeVisibleInScene = bookDetails.BookReaderConfig.IsTextbladeBook && frame.TextbladeIsVisible;

				}



				try

				{

					if (frameDiv.mask != null)

					{

						// bool.Parse accepts only true or false, ignoring case. Any other text
						// throws, gets logged below, and leaves FrameMask at its prior value.
						frame.FrameMask = bool.Parse(frameDiv.mask);

					}



				}

				catch (Exception ex)

				{

					TBLog.LogWarning("Frame mask was not defined or couldn't be parsed. Setting to false!" + ex.Message);

				}



				frame.FrameStyle = frameDiv.style;



				if (frameDiv.img != null && frameDiv.img.src != null)

				{

					// The image src is resolved against the book's root folder, not against the
					// scene file's folder.
					frame.FrameBackgroundFilePath = Path.Combine(bookDetails.BookFullPath, frameDiv.img.src);

				}



				parseFrameOverlays(frame, frameDiv, bookDetails);



				scene.SceneFrame = frame;

			}

			else

			{

				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.FRAME_DIV_WAS_NULL, function);

			}

		}



		private static void parseFrameOverlays(TBPicturebookFrame frame, htmlBodyDiv frameDiv, ExtendedBookDetails bookDetails)

		{

			// With no child divs, the warning is logged and the frame is stored without overlays.
			if (frameDiv.div == null)

			{

				TBLog.LogWarning(TBUserMessages.FRAME_DIV_WAS_NULL);

				return;

			}



			if (frame != null && frameDiv != null)

			{

				int overlayCounter = 1;



				foreach (htmlBodyDivDiv overlayDiv in frameDiv.div)

				{

					if (overlayDiv != null && overlayDiv.class1 != null)

					{

						string xmlId = overlayDiv.id1 != null ? overlayDiv.id1.Trim() : null;

						TBPicturebookOverlay genericOverlay = new TBPicturebookOverlay(xmlId);

						// The counter advances for every div that has a class, even one later
						// dropped as invalid or of an unknown type. For example, valid, invalid,
						// valid gives sort numbers 1 and 3.
						genericOverlay.SortCounter = overlayCounter;

						overlayCounter++;



						string numbersRegex = "(-?[0-9]+.[0-9]+)";



						genericOverlay.OverlayDimensions = XMLUtils.GetVector2FromString(overlayDiv.size, numbersRegex);

						genericOverlay.OverlayPosition = XMLUtils.GetVector2FromString(overlayDiv.position, numbersRegex);

						genericOverlay.OverlayAnchorPoint = XMLUtils.GetVector2FromString(overlayDiv.anchor, numbersRegex); 	

						genericOverlay.OverlayScale = XMLUtils.GetVector2FromString(overlayDiv.scale, numbersRegex);	

						genericOverlay.OverlayRotation = (float)overlayDiv.rotation;

						genericOverlay.OverlayOpacity = (float)overlayDiv.opacity;

						genericOverlay.OverlayHighlightColor = overlayDiv.highlightcolor;

						// With no supported languages configured, every overlay goes under "XX".
						// Otherwise the language comes from the div's class attribute.
						if (bookDetails.BookReaderConfig.SupportedLanguages == null)

						{

								genericOverlay.OverlayLanguage = "XX";



						}

						else

						{

							genericOverlay.SetOverlayLanguage(overlayDiv.@class);

						}



						// An overlay whose size, position, anchor or scale does not form a valid
						// vector is dropped.
						if (overlayIsValid(genericOverlay))

						{

							TBPicturebookOverlay resultOverlay = null;

							if (overlayDiv.class1 != null)

							{

								string type = overlayDiv.class1.Trim();

								string bookFullPath = bookDetails.BookFullPath;

								// The match is exact and case-sensitive after trimming. The text
								// type uses a hyphen while the image types use underscores, and
								// any other class yields null, so the overlay is skipped.
								if (type.Equals("overlay"))

								{

									resultOverlay = createImageOverlay(genericOverlay, overlayDiv, bookFullPath, IMAGE_OVERLAY_TYPE.SIMPLE_IMAGE);

								}

								else if (type.Equals("attach_overlay"))

								{

									resultOverlay = createImageOverlay(genericOverlay, overlayDiv, bookFullPath, IMAGE_OVERLAY_TYPE.ATTACHED_IMAGE);

								}

								else if (type.Equals("free_overlay")) 

								{

									resultOverlay = createImageOverlay(genericOverlay, overlayDiv, bookFullPath, IMAGE_OVERLAY_TYPE.FREE_IMAGE);

								}

								else if (type.Equals("scratch_overlay")) 

								{

									resultOverlay = createImageOverlay(genericOverlay, overlayDiv, bookFullPath, IMAGE_OVERLAY_TYPE.SCRATCHABLE_IMAGE);

								}

								else if (type.Equals("text-overlay")) 

								{

									resultOverlay = createTextOverlay(genericOverlay, overlayDiv, bookFullPath);	

								}

							}



							if (resultOverlay != null)

							{

								addFrameOverlayToFrame(resultOverlay, frame);

							}



						}



					}

				}

				isTextBladeVisibleInScene = false;



			}

			else

			{

				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.FRAME_DIV_WAS_NULL, "parseFrameOverlays()");

			}

				

		}



		private static TBPicturebookImageOverlay createImageOverlay(TBPicturebookOverlay genericOverlay, htmlBodyDivDiv overlayDiv, string bookFullPath, IMAGE_OVERLAY_TYPE imageOverlayType)

		{

			// The src path is joined to the book root. Without an img or src, the overlay keeps
			// whatever image path its constructor set.
			TBPicturebookImageOverlay imgOverlay = new TBPicturebookImageOverlay (genericOverlay, imageOverlayType);

			if (overlayDiv.img != null && overlayDiv.img.src != null)

			{

				imgOverlay.OverlayImagePath = Path.Combine(bookFullPath, overlayDiv.img.src);

			}



			return imgOverlay;

		}



		private static TBPicturebookTextOverlay createTextOverlay(TBPicturebookOverlay genericOverlay, htmlBodyDivDiv overlayDiv, string bookFullPath)

		{

			TBPicturebookTextOverlay textOverlay = new TBPicturebookTextOverlay(genericOverlay);



                   htmlBodyDivDivP overlayP = overlayDiv.p;

                   // Without a p element, the text overlay is returned with no text entries.
                   if(overlayP != null) {



                            TBTextEntry textEntry = new TBTextEntry();

                            if(overlayDiv.p.Items != null) {

                                     // Mixed content is walked in document order, so spans, plain
                                     // text and line breaks keep their sequence in the entry.
                                     foreach(object  item in overlayDiv.p.Items) {

                                               if(item is htmlBodyDivDivPSpan) {

                                                        htmlBodyDivDivPSpan itemspan = (htmlBodyDivDivPSpan) item;

                                                        textEntry.ApendWHText(itemspan.id, itemspan.Value);

                                               }

                                               if(item is string) {

                                                        textEntry.ApendPlaneText((string)item);

                                               }

                                               if(item is htmlBodyDivDivPBR) {

                                                        textEntry.ApendNewLine();

                                               }

                                     }  

                            }



                            textEntry.ID = overlayP.id;

                            string overlayPstyle = overlayP.style;

                            textEntry.TextAlign = getTextAlignmentFromString(XMLUtils.getAttributeValue(overlayPstyle, FONT_ALIGN_MATCH_PATTERN));

                            textEntry.TextFontFamily = XMLUtils.getAttributeValue(overlayPstyle, FONT_FAMILY_MATCH_PATTERN);

                            textEntry.TextColor = XMLUtils.getAttributeValue(overlayPstyle, FONT_COLOR_MATCH_PATTERN);

                            // A style without line-height or font-size leaves that value of the
                            // text entry as it was.
                            textEntry.LineHeight = XMLUtils.ConvertStrToFloat(XMLUtils.getAttributeValue(overlayPstyle, LINE_HEIGHT_MATCH_PATTERN), textEntry.LineHeight);

                            // The parsed size is rounded to a whole number, for example 24.6px
                            // gives 25.
                            textEntry.TextSize = Mathf.RoundToInt(XMLUtils.ConvertStrToFloat(XMLUtils.getAttributeValue(overlayPstyle, FONT_SIZE_MATCH_PATTERN), textEntry.TextSize));

                            // Word highlighting reuses the overlay's highlight color from the div.
                            textEntry.WordHighlightColor = textOverlay.OverlayHighlightColor;

                

                            textOverlay.TextEntries.Add(textEntry);

                            if(!string.IsNullOrEmpty(overlayDiv.scroll)) {

                                                // The scroll attribute uses an underscore as its
                                                // decimal point, so "3_7" becomes "3.7" before
                                                // invariant-culture parsing. Text that is not a
                                                // number makes float.Parse throw, and this method
                                                // does not catch it.
                                                string overlaydivscroll = overlayDiv.scroll.Replace('_', '.');

                                     textEntry.VisibleScrollLines = (int)float.Parse(overlaydivscroll, CultureInfo.InvariantCulture) + 0.5f;

                            }

                   }

                   return textOverlay; 

                   

            }

		

		/// <summary>
		/// A null or empty language files the overlay under the same "XX" key used when no
		/// languages are configured.
		/// </summary>
		private static void addFrameOverlayToFrame(TBPicturebookOverlay overlay, TBPicturebookFrame frame) 

		{

			if (overlay.OverlayLanguage != null && !overlay.OverlayLanguage.Equals(string.Empty))

			{

				frame.AddOverlay(overlay.OverlayLanguage, overlay.OverlayID, overlay); 

			}

			else

			{

				frame.AddOverlay("XX", overlay.OverlayID, overlay); 

			}



		}



		/// <summary>
		/// All four vectors must pass; rotation, opacity and color are not checked.
		/// </summary>
		private static bool overlayIsValid(TBPicturebookOverlay overlay)

		{

			return XMLUtils.VectorIsValid(overlay.OverlayDimensions) && XMLUtils.VectorIsValid(overlay.OverlayPosition) && XMLUtils.VectorIsValid(overlay.OverlayAnchorPoint) && XMLUtils.VectorIsValid(overlay.OverlayScale);

			

		}





		/// <summary>
		/// Matching is case-sensitive, and a null, unknown or differently cased value falls to
		/// Left.
		/// </summary>
		private static NGUIText.Alignment getTextAlignmentFromString(string strAlignment)

		{

			switch (strAlignment)

			{

			case "center":

				return NGUIText.Alignment.Center;

			case "left":

				return NGUIText.Alignment.Left;

			case "right":

				return NGUIText.Alignment.Right;

			default:

				return NGUIText.Alignment.Left;

			}

		}



		private static Rect getDefaultRegionFromFrameSize(Vector2 frameSize)

		{

			return new Rect (0f, 0f, frameSize.x, frameSize.y);

		}



		/// <summary>
		/// The region string has four underscore-separated numbers: left, top, right and bottom
		/// edges. Any other count returns the default region.
		/// </summary>
		private static Rect getRegionFromString(string regionString, Rect defaultRegion)

		{

			if (regionString == null || regionString.Equals(string.Empty)) 

			{

				return defaultRegion;



			}



			string[] regionSizes = regionString.Split('_');

			if (regionSizes != null && regionSizes.Length == 4)

			{

				float 

					x, z;



				// A part that fails to parse leaves its value at 0.
				float.TryParse(regionSizes [0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);

				float.TryParse(regionSizes [1], NumberStyles.Float, CultureInfo.InvariantCulture, out z);



				float 

					width, height;



				float.TryParse(regionSizes [2], NumberStyles.Float, CultureInfo.InvariantCulture, out width);

				float.TryParse(regionSizes [3], NumberStyles.Float, CultureInfo.InvariantCulture, out height);



				// The last two values are edges, not sizes, so width and height are their
				// differences. For example, "10_20_110_220" gives Rect(10, 20, 100, 200).
				float

					x1 = width - x,

					y1 = height - z;



				return new Rect(x, z, x1, y1);

			}



			return defaultRegion;

		}

	}



}
