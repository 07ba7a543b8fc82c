/*
 * Builds a scene and its animations keyed by ID, either from a deserialized scene or by streaming
 * an animation file. The streaming parser keeps the open animation, object, steps and frames data
 * in locals. Start tags create them, and frame tags append to the open object's frame list. End
 * tags for object and animation attach the finished part to its parent and clear the local. Steps
 * and frames data are applied to the animation only when it closes. Any exception stops parsing,
 * is logged, and leaves the partly filled scene as the result.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;

using com.seldelix.epub;
using com.seldelix.epub.model.xml;
using com.seldelix.epub.model.wrapper;

using com.next.utils;

namespace com.seldelix.epub.model.inner
{
	public class TBAnimationScene
	{
		public TBAnimationScene ()
		{
			this.Animations = new Dictionary<string, TBAnimation> ();
		}

		#region Properties
		public string SceneID { get; set; }
		public string SceneImagePath { get; set; }
		public float FrameRate { get; set; }
		public Dictionary<string, TBAnimation> Animations { get; set; }
		public int Height { get; set; }
		public int Width { get; set; }
		public bool Mask { get; set; }
		#endregion
		
		public override string ToString ()
		{
			return string.Format ("[TBAnimationScene: SceneID={0}, SceneImagePath={1}, FrameRate={2}, AnimationCount={3}, Height={4}, Width={5}, Mask={6}]", SceneID, SceneImagePath, FrameRate, Animations.Count, Height, Width, Mask);
		}

		#region Class Methods
		public static TBAnimationScene GetModelObjectFromXMLObject(scene xmlScene, Dictionary<string, TBEpubFile> bookFiles)
		{
			TBAnimationScene resultModelObject = new TBAnimationScene ();
			resultModelObject.FrameRate 	= (float)xmlScene.frameRate;
			resultModelObject.SceneID 		= xmlScene.id?.Trim();
			resultModelObject.SceneImagePath= xmlScene.img;
			// int.Parse throws if height or width is missing or not an integer.
			resultModelObject.Height 		= int.Parse (xmlScene.height);
			resultModelObject.Width 		= int.Parse (xmlScene.width);
			resultModelObject.Mask 			= xmlScene.mask;

			Dictionary<string, TBAnimation> animations = new Dictionary<string, TBAnimation>();
			
			foreach(animation xmlAnimation in xmlScene.animations)
			{
				TBAnimation animation1 = TBAnimation.GetModelObjectFromXMLObject(bookFiles, xmlAnimation);
				// Dictionary.Add throws an ArgumentException on a repeated animation id. The
				// streaming path below logs a warning and keeps the first instead.
				animations.Add(xmlAnimation.id, animation1);
			}
			resultModelObject.Animations = animations;
			return resultModelObject;
		}
		
		public static TBAnimationScene GetModelObjectFromXMLObject (string pathToAnimationFile, Dictionary<string, TBEpubFile> bookFiles)
		{
			TBAnimationScene resultModelObject = new TBAnimationScene ();
			TBAnimation animation 		 = null;
			TBAnimationObject animObject = null;
			TBSteps steps 				 = null;
			TBAnimationFrames framesData = null;
			TBAnimationFrame lastFrame 	 = null;
			
			FileReadStream fileStream 	= new FileReadStream(pathToAnimationFile);
			XmlTextReader reader 		= new XmlTextReader(fileStream);
			// With no resolver, external resources such as DTDs or entity files named in the
			// document are not fetched.
			reader.XmlResolver 			= null;
			try{
				while (reader.Read()) {
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
						if(reader.Name.Equals("scene")) {
							// A scene element replaces the result with a new object, so animations
							// added before it are dropped.
							resultModelObject = new TBAnimationScene();
							extractAnimationSceneAtributes(reader, resultModelObject);
						} else
						if(reader.Name.Equals("animation")){
							animation = TBAnimation.GetModelObjectFromXMLObject(reader, bookFiles);
						} else
						if(reader.Name.Equals("object")) {
							animObject = TBAnimationObject.GetModelObjectFromXMLObject(reader);
						} else 
						if(reader.Name.Equals("steps")){
							// Only the first steps element is read until the animation end clears
							// it. Later steps elements in the same animation are ignored.
							if(steps == null)
							{
								steps = TBSteps.GetModelObjectFromXMLObject(reader);
							}
						} else
						if(reader.Name.Equals("frames")){
							if(framesData == null){
								framesData = TBAnimationFrames.GetModelObjectFromXMLObject(reader);
							}
						} else
						if(reader.Name.Equals("frame")){
							TBAnimationFrame cur;
							// The previous frame is the last frame of the open object, so values
							// carry over only within one object. The first frame of each object
							// starts from zeros. A frame outside any object has no animObject, and
							// the resulting exception ends parsing through the catch below.
							if(animObject.AnimationFrames.Count >= 1) { 
								cur = animObject.AnimationFrames[animObject.AnimationFrames.Count-1];
							}
							else {
								cur = null;
							}							
							lastFrame = TBAnimationFrame.GetModelObejctFromXMLObject(cur, reader);
							animObject.AnimationFrames.Add(lastFrame);
							lastFrame = null;
						}
						break;
						
						case XmlNodeType.EndElement:
						if(reader.Name.Equals("animation")) {
							// When the ID already exists, the first animation is kept and a
							// warning is logged.
							if(!resultModelObject.Animations.ContainsKey(animation.AnimationID))
							{
								if(steps != null) {
									// Repeat comes from the steps element, and the animation type
									// and time per frame come from the frames element's relative
									// and rate attributes.
									animation.Repeat = steps.Repeat;
									steps = null;
								}
								if(framesData != null) {
									animation.AnimationType = framesData.Type;
									animation.TimePerFrame  = framesData.Rate;
									framesData = null;
								}
								resultModelObject.Animations.Add(animation.AnimationID, animation);
							}else{
								TBLog.LogWarning("Animtion with same key detected: " + animation.AnimationID);
							}
							animation = null;
						} else 
						if(reader.Name.Equals("object")){
							// Within one animation, a repeated object id keeps the first object
							// and logs a warning.
							if(!animation.AnimationObjects.ContainsKey(animObject.ObjectId))
							{	
								animation.AnimationObjects.Add(animObject.ObjectId, animObject);
							}else{
								TBLog.LogWarning("AnimtionObject with same key detected: " + animObject.ObjectId);
							}
							animObject = null;
						}
						break;
					}
				}
			}catch(Exception ex){
				// Parsing stops at the first exception, and whatever was built up to that point is
				// returned.
				UnityEngine.Debug.LogException(ex);
			}
			reader.Close();
			return resultModelObject;
		}

		private static void extractAnimationSceneAtributes (XmlTextReader reader, TBAnimationScene animationScene)
		{
			while (reader.MoveToNextAttribute ()) { 
				if (reader.Name.Equals ("id")) {
					// Unlike the deserialized path, this path does not trim the id.
					animationScene.SceneID = reader.Value;
				} else
				if (reader.Name.Equals ("img")) {
					animationScene.SceneImagePath = reader.Value;
				} else
				if (reader.Name.Equals ("frameRate")) {
					animationScene.FrameRate = float.Parse (reader.Value, System.Globalization.CultureInfo.InvariantCulture);
				} else 
				if (reader.Name.Equals ("width")) {
					animationScene.Width = int.Parse (reader.Value);
				} else 
				if (reader.Name.Equals ("height")) {
					animationScene.Height = int.Parse (reader.Value);
				} else
				if (reader.Name.Equals ("mask")) {
					// The mask value goes through XMLUtils with false passed as the fallback.
					animationScene.Mask = XMLUtils.GetBoolFromString (reader.Value, false);
				}
			}
		}
		#endregion
	}
}
