/*
 * Builds an animated object: its id, image path, anchor point, steps and frames. The deserialized
 * path walks steps, then frames, then frame, and flattens every frame of every step into one
 * AnimationFrames list in document order. The reader path reads only the element's own attributes
 * and leaves both lists empty, for the scene parser to fill later.
 */
using System;
using System.Collections.Generic;
using com.next.utils;
using System.Xml;
using System.Globalization;

namespace com.seldelix.epub.model.inner
{
	public class TBAnimationObject
	{		
		public TBAnimationObject ()
		{
			this.Steps		     = new List<TBSteps>();
			this.AnimationFrames = new List<TBAnimationFrame>();
		}
		
		#region Properties
		public string ObjectId { get; set; }
		public string RelativeImagePath { get; set; }
		public decimal AnchorX { get; set; }
		public decimal AnchorY { get; set; }
		public List<TBSteps> Steps { get; set; }
		public List<TBAnimationFrame> AnimationFrames { get; set; }
		#endregion
		
		public override string ToString ()
		{
			return string.Format ("[TBAnimationObject: ObjectId={0}, RelativeImagePath={1}, AnchorX={2}, AnchorY={3}, Steps={4}, AnimationFrames={5}]", ObjectId, RelativeImagePath, AnchorX, AnchorY, Steps, AnimationFrames);
		}
		
		#region Class Methods
		public static TBAnimationObject GetModelObjectFromXMLObject(xml.@object xmlObject)
		{
			TBAnimationObject resultModelObject = new TBAnimationObject ();
			// The null-conditional operator leaves ObjectId null when the id attribute is missing.
			resultModelObject.ObjectId 			= xmlObject.id?.Trim();
			resultModelObject.RelativeImagePath = xmlObject.img;
			resultModelObject.AnchorX 			= xmlObject.anchor_x;
			resultModelObject.AnchorY 			= xmlObject.anchor_y;
			// lastFrame spans all steps and frames blocks, so the first frame of a later step
			// inherits omitted values from the last frame of the step before it.
			TBAnimationFrame lastFrame = null;   
			foreach(xml.steps xmlStep in xmlObject.steps)
			{
				TBSteps step = TBSteps.GetModelObjectFromXMLObject(xmlStep);
				resultModelObject.Steps.Add(step);
				
				foreach(xml.frames xmlFrames in xmlStep.frames)
				{
					foreach(xml.frame xmlFrame in xmlFrames.frame)
					{
						lastFrame = TBAnimationFrame.GetModelObjectFromXMLObject(lastFrame, xmlFrame);
						resultModelObject.AnimationFrames.Add(lastFrame);
					}
				}
			}
			return resultModelObject;
		}
		
		public static TBAnimationObject GetModelObjectFromXMLObject (XmlTextReader reader)
		{
			TBAnimationObject animObject = new TBAnimationObject ();
			extractAnimationObjectAttributes (reader, animObject);
			return animObject;
		}
		
		private static void extractAnimationObjectAttributes (XmlTextReader reader, TBAnimationObject animObject)
		{
			// The reader must be on the object element. Attributes with other names are skipped.
			while (reader.MoveToNextAttribute ()) { 
				if (reader.Name.Equals ("id")) {
					animObject.ObjectId = reader.Value.Trim ();
				} else
				if (reader.Name.Equals ("img")) {
					animObject.RelativeImagePath = reader.Value;
				} else
				if (reader.Name.Equals ("anchor_x")) {
					// The anchor is parsed as a float and then converted, so it keeps only float
					// precision. For example, "0.123456789" becomes 0.1234568.
					animObject.AnchorX = (decimal)float.Parse (reader.Value, CultureInfo.InvariantCulture);
				} else
				if (reader.Name.Equals ("anchor_y")) {
					animObject.AnchorY = (decimal)float.Parse (reader.Value, CultureInfo.InvariantCulture);
				}
			}
		}
		#endregion
	}
}
