/*
 * Holds the playback rate and relative mode read from a frames element, taken from either a
 * deserialized object or the reader's current attributes.
 */
using System;
using System.Xml;
using com.next.utils;

namespace com.seldelix.epub.model.inner
{
	public class TBAnimationFrames
	{
		public TBAnimationFrames ()
		{

		}
		
		public override string ToString ()
		{
			return string.Format ("[TBAnimationFrames: Rate={0}, Class={1}]", Rate, Type);
		}
		
		#region Properties
		public float Rate { get; set; }
		public TBAnimationType Type { get; set; }
		#endregion
		
		#region Class Methods
		public static TBAnimationFrames GetModelObjectFromXMLObject(xml.frames xmlFrames)
		{
			TBAnimationFrames resultModelObject = new TBAnimationFrames ();
			resultModelObject.Rate = (float)xmlFrames.rate;
			// The relative string becomes an int, with 0 passed as the fallback, and is then cast
			// to TBAnimationType. A cast keeps any int, even one with no named enum value.
			resultModelObject.Type = (TBAnimationType)com.next.utils.XMLUtils.ConvertStrToInt (xmlFrames.relative, 0);
			return resultModelObject;
		}
		
		public static TBAnimationFrames GetModelObjectFromXMLObject(XmlTextReader reader)
		{
			TBAnimationFrames resultModelObject = new TBAnimationFrames ();
			while (reader.MoveToNextAttribute ()) {
				if(reader.Name.Equals("rate")){
					resultModelObject.Rate = float.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
				} else
				if(reader.Name.Equals("relative")){
					// In this path, int.Parse uses the current culture and throws a
					// FormatException on non-numeric text instead of falling back to 0.
					resultModelObject.Type = (TBAnimationType)int.Parse(reader.Value);
				}
			}
			return resultModelObject;
		}
		#endregion
	}
}
