/*
 * Builds one animation frame (position, rotation, scale and alpha, all decimals) from a
 * deserialized frame element or from the attributes of the reader's current element. Each of the
 * four setters parses its value when one is present, and otherwise copies the matching values from
 * the previous frame. An omitted value therefore carries forward from frame to frame, and with no
 * previous frame it stays zero. Both entry points create a fresh frame and take the previous frame
 * from the caller, who chains frames by passing each result back in.
 */
using System;
using System.Xml;
using System.Globalization;
using com.next.utils;
using com.seldelix.epub.model.xml;

namespace com.seldelix.epub.model.inner
{
	public class TBAnimationFrame
	{
		public TBAnimationFrame ()
		{
		}
		
		public decimal PositionX{ get; set; }
		public decimal PositionY{ get; set; }
		public decimal Rotation{ get; set; }
		public decimal ScaleX{ get; set; }
		public decimal ScaleY{ get; set; }
		public decimal Alpha{ get; set; }

		public override string ToString ()
		{
			return string.Format ("[TBAnimationFrame: PositionX={0}, PositionY={1}, Rotation={2}, ScaleX={3}, ScaleY={4}, Alpha={5}]", PositionX, PositionY, Rotation, ScaleX, ScaleY, Alpha);
		}

		/// <summary>
		/// Null or empty fields of the deserialized frame fall back to lastFrame's values. For
		/// example, a frame with only r="90" after a frame at position 5 5 gets position 5 5 and
		/// rotation 90.
		/// </summary>
		public static TBAnimationFrame GetModelObjectFromXMLObject(TBAnimationFrame lastFrame, frame xmlFrame)
		{
			TBAnimationFrame resultModelObject = new TBAnimationFrame ();

			setFramePosition (xmlFrame.p, resultModelObject, lastFrame);
			setFrameRotation (xmlFrame.r, resultModelObject, lastFrame);
			setFrameScale (xmlFrame.s, resultModelObject, lastFrame);
			setFrameAlpha (xmlFrame.a, resultModelObject, lastFrame);

			return resultModelObject;
		}

		/// <summary>
		/// The reader must be on the frame element. The method walks the reader through that
		/// element's attributes.
		/// </summary>
		public static TBAnimationFrame GetModelObejctFromXMLObject (TBAnimationFrame lastFrame, XmlTextReader reader)
		{
			TBAnimationFrame curFrame = new TBAnimationFrame ();
			extractCurrentAnimationFrame (reader, curFrame, lastFrame);
			return curFrame;
		}
		
		private static void extractCurrentAnimationFrame(XmlTextReader reader ,TBAnimationFrame curFrame, TBAnimationFrame lastFrame)		{
			// These flags record which attributes were present. After the loop, each missing one
			// is passed as null so it takes lastFrame's values. For example, p="1 2" alone copies
			// rotation, scale and alpha from lastFrame.
			bool skipFramePosition = false;
			bool skipFrameRotation = false;
			bool skipFrameScale    = false;
			bool skipFrameAlpha    = false;
			// Attribute names other than p, r, s and a are ignored.
			while (reader.MoveToNextAttribute ()) { 
				if(reader.Name.Equals ("p")){
					setFramePosition(reader.Value, curFrame, lastFrame);
					skipFramePosition = true;
				} else 
				if(reader.Name.Equals ("r")){
					setFrameRotation(reader.Value, curFrame, lastFrame);
					skipFrameRotation = true;
				} else 
				if(reader.Name.Equals ("s")){
					setFrameScale(reader.Value, curFrame, lastFrame);
					skipFrameScale = true;
				} else 
				if(reader.Name.Equals ("a")){
					setFrameAlpha(reader.Value, curFrame, lastFrame);
					skipFrameAlpha = true;
				}
			}
			if(!skipFramePosition){
				setFramePosition(null, curFrame, lastFrame);
			}
			if(!skipFrameRotation){
				setFrameRotation(null, curFrame, lastFrame);
			}
			if(!skipFrameScale){
				setFrameScale(null, curFrame, lastFrame);
			}
			if(!skipFrameAlpha){
				setFrameAlpha(null, curFrame, lastFrame);
			}
		}
		
		private static void setFramePosition(string xmlFramePosition, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			// The position is two numbers separated by one space, such as "10.5 -3". decimal.Parse
			// uses the invariant culture's number format.
			if (!string.IsNullOrEmpty (xmlFramePosition) && xmlFramePosition.Length > 0) {
				string[] tokens = xmlFramePosition.Split (new char[]{' '});
				// If the token count is not exactly two, nothing is set and the fields stay zero
				// rather than being copied from lastFrame. For example, "1  2" with two spaces
				// splits into "1", "" and "2".
				if (tokens.Length == 2) {
					curFrame.PositionX = decimal.Parse (tokens [0], CultureInfo.InvariantCulture);
					curFrame.PositionY = decimal.Parse (tokens [1], CultureInfo.InvariantCulture);
				}
			} else {
				// if lastFrame is not null then set position from last frame
				if (lastFrame != null) {
					curFrame.PositionX = lastFrame.PositionX;
					curFrame.PositionY = lastFrame.PositionY;
				}
			}
		}
		
		private static void setFrameRotation(string xmlFrameRotation, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			if (!string.IsNullOrEmpty (xmlFrameRotation) && xmlFrameRotation.Length > 0) {
				// Rotation is a single number. Text that is not a number makes decimal.Parse throw
				// a FormatException.
				curFrame.Rotation = decimal.Parse (xmlFrameRotation, CultureInfo.InvariantCulture);
			} else {
				if (lastFrame != null) {
					curFrame.Rotation = lastFrame.Rotation;
				}
			}
		}
		
		private static void setFrameScale(string xmlFrameScale, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			if (!string.IsNullOrEmpty (xmlFrameScale) && xmlFrameScale.Length > 0) {
				// Scale follows the same rules as position: two numbers split on single spaces,
				// and any other count leaves ScaleX and ScaleY at zero.
				string[] tokens = xmlFrameScale.Split (new Char[]{' '});
				if (tokens.Length == 2) {
					curFrame.ScaleX = decimal.Parse (tokens [0], CultureInfo.InvariantCulture);
					curFrame.ScaleY = decimal.Parse (tokens [1], CultureInfo.InvariantCulture);
				}
			} else {
				if (lastFrame != null) {
					curFrame.ScaleX = lastFrame.ScaleX;
					curFrame.ScaleY = lastFrame.ScaleY;
				}
			}
		}
		
		private static void setFrameAlpha(string xmlFrameAlpha, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			if (!string.IsNullOrEmpty (xmlFrameAlpha) && xmlFrameAlpha.Length > 0) {
				// Alpha is a single number. An empty value falls back to lastFrame, the same way
				// rotation does.
				curFrame.Alpha = decimal.Parse (xmlFrameAlpha, CultureInfo.InvariantCulture);
			} else {
				if (lastFrame != null) {
					curFrame.Alpha = lastFrame.Alpha;
				}
			}
		}
	}

}
