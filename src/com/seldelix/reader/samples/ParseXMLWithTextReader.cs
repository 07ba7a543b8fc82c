/*
 * Times two ways of reading the same animation XML file, anim_test.xml under the persistent data
 * path, each time the on-screen start button is pressed. One way deserializes it into generated
 * classes with XmlSerializer; the other streams it through an XmlTextReader and builds TBAnimation
 * objects by hand. A shared Stopwatch is started before each parse and stopped inside the parse
 * method right after reading, so each timing covers reading but not the counting that follows.
 * Both paths log how many animations, objects and frames they found so the two results can be
 * compared.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;
using com.next.utils;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.xml;

namespace com.seldelix.reader.samples
{
	public class ParseXMLWithTextReader : MonoBehaviour
	{
		/// <summary>
		/// StartTest reads ElapsedMilliseconds only after a parse method returns, so each parse
		/// method must call Stop itself; Reset after logging clears it for the next run.
		/// </summary>
		private Stopwatch stopWatch = new Stopwatch();
		
		public ParseXMLWithTextReader ()
		{
		}
		
		void OnGUI ()
		{
			// The 100 by 50 button sits in the top-left corner, and GUI.Button returns true in the
			// frame it is clicked.
			if (GUI.Button (new Rect (0, 0, 100, 50), "start"))
			{
				StartTest ();
			}
		}

		private void StartTest ()
		{
			string pathToXML = Application.persistentDataPath + "/anim_test.xml";
			// If the file is missing, only a warning is logged and neither parse runs.
			if (File.Exists (pathToXML))
			{
				stopWatch.Start ();
				parseUsingXMLSerializer (pathToXML);
				TBLog.LogInfo ("parseUsingXMLSerializer(pathToXML) returned in " + stopWatch.ElapsedMilliseconds + " millis.");
				stopWatch.Reset ();
				
				stopWatch.Start ();
				parseUsingXMLTextReader (pathToXML);
				TBLog.LogInfo ("parseUsingXMLTextReader(pathToXML) returned in " + stopWatch.ElapsedMilliseconds + " millis.");
				stopWatch.Reset ();
			}
			else
			{
				TBLog.LogWarning ("Test-XML does not exist!");
			}
		}

		private void parseUsingXMLSerializer (string pathToXML)
		{
			// The serializer maps the root onto the generated scene type, whose nested arrays are
			// animations, object, steps, frames and frame.
			XmlSerializer ser = new XmlSerializer (typeof(scene));
			// Read on the calling thread (OnGUI, the main thread), where FileReadStream (served by
			// FileStreamHelper for other threads) gives nothing.
			using (IOFileReadStream stream = new IOFileReadStream (pathToXML))
			{
				scene animationScene = (scene)ser.Deserialize (stream);
				stopWatch.Stop ();

				TBLog.LogInfo ("==== parseUsingXMLSerializer ====");
				int animationObjectsCounter = 0;
				int animationFramesCounter = 0;
				
				// Animations without an object array are skipped. A null animations, steps or
				// frames array would throw NullReferenceException in these loops.
				foreach (animation curAnimation in animationScene.animations)
				{
					if (curAnimation.@object != null)
					{
						animationObjectsCounter += curAnimation.@object.Length;
						foreach (@object curObject in curAnimation.@object)
						{
							foreach (steps stepOfAnimation in curObject.steps)
							{
								foreach (frames framesOfStep in stepOfAnimation.frames)
								{
									// Frames are counted by adding up the length of every frame
									// array under every step of every object.
									animationFramesCounter += framesOfStep.frame.Length;
								}
							}
						}
					}
				}
				
				TBLog.LogInfo ("Number of animations found: " + animationScene.animations.Length);
				TBLog.LogInfo ("Number of objects found: " + animationObjectsCounter);
				TBLog.LogInfo ("Number of frames found: " + animationFramesCounter);
			}
		}

		private void parseUsingXMLTextReader (string pathToXML)
		{
            TBAnimationScene animationScene;
            List<TBAnimation> allAnimations = new List<TBAnimation>();
			// XmlTextReader delivers nodes one at a time and keeps no nesting, so these variables
			// hold the animation, object and frame currently open. An item is created on its start
			// tag and filed on its end tag.
			TBAnimation curAnimation = null;
			TBAnimationObject curAnimationObject = null;
			TBAnimationFrame curAnimationFrame = null;
			
			IOFileReadStream stream = new IOFileReadStream (pathToXML);
			XmlTextReader reader = new XmlTextReader (stream);
			// A null XmlResolver stops the reader from loading external resources such as a DTD.
			reader.XmlResolver = null;
			while (reader.Read ())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
					{
						if (reader.Name.Equals ("scene"))
						{
							animationScene = new TBAnimationScene();
							extractAnimationSceneAtributes(reader, animationScene);
						}
						else if (reader.Name.Equals ("animation"))
						{
							curAnimation = new TBAnimation ();
							extractAnimationAtributes (reader, curAnimation);
						}
						else if (reader.Name.Equals ("object"))
						{
							curAnimationObject = new TBAnimationObject ();
							extractAnimationObjectAttributes (reader, curAnimationObject);
						}
						else if (reader.Name.Equals ("frame"))
						{
							// The previous frame of the same object is passed along so an
							// attribute that is present but empty can copy its value; the first
							// frame of an object has no previous frame. A frame outside an object
							// element would throw NullReferenceException here.
							curAnimationFrame = new TBAnimationFrame ();
							TBAnimationFrame lastAnimationFrame = null;
							if(curAnimationObject.AnimationFrames.Count >= 1)
							{
								lastAnimationFrame = curAnimationObject.AnimationFrames[curAnimationObject.AnimationFrames.Count - 1];
							}
							extractCurrentAnimationFrame(reader, curAnimationFrame, lastAnimationFrame);
							curAnimationObject.AnimationFrames.Add (curAnimationFrame);
							// Frames are finished as soon as their attributes are read, so frame
							// end tags need no handling.
							curAnimationFrame = null;
						}
						
					}
						break;
					case XmlNodeType.EndElement:
					{
						// On end tags the finished object is filed under its ObjectId in the
						// enclosing animation, and the finished animation is appended to
						// allAnimations. Scene end tags are ignored.
						if (reader.Name.Equals ("animation"))
						{
							allAnimations.Add(curAnimation);
							curAnimation = null;
						}
						else if (reader.Name.Equals ("object"))
						{
							curAnimation.AnimationObjects.Add (curAnimationObject.ObjectId, curAnimationObject);
							curAnimationObject = null;
						}
					}
						break;
					default:
						break;
				}
				
			}
			reader.Close ();
			
			// Stopped before the counting loops, so only reading and building are timed.
			stopWatch.Stop ();
			
			TBLog.LogInfo ("==== parseUsingXMLTextReader ====");
			int animationObjectsCounter = 0;
			int animationFramesCounter = 0;
			// Counts come from the built objects: the dictionary size gives objects, and each
			// object's frame list gives frames.
			foreach(TBAnimation curAnimation_ in allAnimations)
			{
				if(curAnimation_.AnimationObjects != null)
				{
					animationObjectsCounter += curAnimation_.AnimationObjects.Count;
					foreach(KeyValuePair<string,TBAnimationObject> entry in curAnimation_.AnimationObjects)
					{
						TBAnimationObject curObject = entry.Value;
						
						animationFramesCounter += curObject.AnimationFrames.Count;
					}
				}
			}
			
			TBLog.LogInfo ("Number of animations found: " + allAnimations.Count);
			TBLog.LogInfo ("Number of objects found: " + animationObjectsCounter);
			TBLog.LogInfo ("Number of frames found: " + animationFramesCounter);
		}
        
		/// <summary>
		/// Copies the recognized attributes of the scene element onto the scene and skips the rest.
		/// Afterwards the reader sits on the last attribute, and the next Read moves past the
		/// element.
		/// </summary>
		private void extractAnimationSceneAtributes(XmlTextReader reader, TBAnimationScene animationScene ) 
		{
			while (reader.MoveToNextAttribute ())
			{
				if (reader.Name.Equals ("id"))
				{
					animationScene.SceneID = reader.Value;
				}
				else if (reader.Name.Equals ("img"))
				{
					animationScene.SceneImagePath = reader.Value;
				}
				else if (reader.Name.Equals ("frameRate"))
				{
					// float.Parse uses the invariant culture, so a decimal point parses the same
					// in every locale.
					animationScene.FrameRate = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				}
				else if (reader.Name.Equals ("width"))
				{
					// Int32.Parse here uses the current culture, unlike the invariant-culture
					// float parse above; text that is not an integer throws FormatException.
					animationScene.Width = Int32.Parse (reader.Value);
				}
				else if (reader.Name.Equals ("height"))
				{
					animationScene.Height = Int32.Parse (reader.Value);
				}
				else if (reader.Name.Equals ("mask"))
				{
					animationScene.Mask = XMLUtils.GetBoolFromString (reader.Value, false);
				}
			}
		}
        
		private void extractAnimationAtributes (XmlTextReader reader, TBAnimation animation)
		{
			while (reader.MoveToNextAttribute ())
			{
				if (reader.Name.Equals ("id"))
				{
					animation.AnimationID = reader.Value;
				}
				else if (reader.Name.Equals ("type"))
				{
					animation.setEventType (reader.Value);
				}
				else if (reader.Name.Equals ("sound"))
				{
					// The sound attribute holds only an item id, so a new TBEpubFile carrying just
					// that id is attached.
					TBEpubFile anim_file = new TBEpubFile();
					anim_file.ItemID = reader.Value;
					animation.AnimationSound = anim_file;
				}
				else if (reader.Name.Equals ("loop_sound"))
				{
					// Uses the local getBoolFromString, while the scene's mask uses
					// XMLUtils.GetBoolFromString.
					animation.LoopSound = getBoolFromString (reader.Value, false);
				}
				else if (reader.Name.Equals ("repeat"))
				{
					animation.Repeat = Int32.Parse (reader.Value);
				}
				else if (reader.Name.Equals ("onObject"))
				{
					animation.OnObjectID = reader.Value;
				}
			}
		}
        
		private void extractAnimationObjectAttributes (XmlTextReader reader, TBAnimationObject animObject)
		{
			while (reader.MoveToNextAttribute ())
			{
				if (reader.Name.Equals ("id"))
				{
					animObject.ObjectId = reader.Value;
				}
				
				else if (reader.Name.Equals ("img"))
				{
					animObject.RelativeImagePath = reader.Value;
				}
				else if (reader.Name.Equals ("anchor_x"))
				{
					// The anchor is parsed as a float with the invariant culture and then
					// converted to decimal, so it keeps only float precision.
					animObject.AnchorX = ((decimal)(float.Parse (reader.Value, CultureInfo.InvariantCulture)));
				}
				else if (reader.Name.Equals ("anchor_y"))
				{
					animObject.AnchorY = ((decimal)(float.Parse (reader.Value, CultureInfo.InvariantCulture)));
				}
			}
		}
        
		/// <summary>
		/// Passes each of the p, r, s and a attributes to its setter; any attribute not present
		/// leaves that field of the new frame at its default.
		/// </summary>
		private void extractCurrentAnimationFrame (XmlTextReader reader, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			while (reader.MoveToNextAttribute ())
			{
				if (reader.Name.Equals ("p"))
				{
					setFramePosition (reader.Value, curFrame, lastFrame);
				}
				else if (reader.Name.Equals ("r"))
				{
					setFrameRotation (reader.Value, curFrame, lastFrame);
				}
				else if (reader.Name.Equals ("s"))
				{
					setFrameScale (reader.Value, curFrame, lastFrame);
				}
				else if (reader.Name.Equals ("a"))
				{
					setFrameAlpha (reader.Value, curFrame, lastFrame);
				}
			}
		}
        
		/// <summary>
		/// Returns defaultValue for null or empty text. It returns true only for the exact,
		/// case-sensitive strings yes, true and 1, and false otherwise; for example "True" gives
		/// false.
		/// </summary>
		private bool getBoolFromString (string content, bool defaultValue)
		{
			if (content == null || content.Length <= 0)
			{
				return defaultValue;
			}
			else
			{
				if (content.Equals ("yes") || content.Equals ("true") || content.Equals ("1"))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
        
		/// <summary>
		/// "12.5 -3" splits on single spaces into X 12.5 and Y -3. Any other number of parts leaves
		/// the position unset; for example two spaces give three parts. Empty text copies the
		/// previous frame's position when there is one. decimal.Parse accepts no exponent, so
		/// "1e-3" throws FormatException.
		/// </summary>
		private void setFramePosition (string xmlFramePosition, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			if (xmlFramePosition != null && xmlFramePosition.Length > 0)
			{
				string[] splitted = xmlFramePosition.Split (' ');
				if (splitted.Length == 2)
				{
					curFrame.PositionX = decimal.Parse (splitted[0], CultureInfo.InvariantCulture);
					curFrame.PositionY = decimal.Parse (splitted[1], CultureInfo.InvariantCulture);
				}
			}
			else
			{
				if (lastFrame != null)
				{
					curFrame.PositionX = lastFrame.PositionX;
					curFrame.PositionY = lastFrame.PositionY;
				}
			}
		}
        
		/// <summary>
		/// A non-empty value is parsed as an invariant-culture decimal; empty text copies the
		/// previous frame's rotation when there is one.
		/// </summary>
		private void setFrameRotation (string xmlFrameRotation, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			if (xmlFrameRotation != null && xmlFrameRotation.Length > 0)
			{
				curFrame.Rotation = decimal.Parse (xmlFrameRotation, CultureInfo.InvariantCulture);
			}
			else
			{
				if (lastFrame != null)
				{
					curFrame.Rotation = lastFrame.Rotation;
				}
			}
		}
        
		/// <summary>
		/// Follows the same rules as setFramePosition: exactly two space-separated numbers set X
		/// and Y, and empty text copies the previous frame's scale.
		/// </summary>
		private void setFrameScale (string xmlFrameScale, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			if (xmlFrameScale != null && xmlFrameScale.Length > 0)
			{
				string[] splitted = xmlFrameScale.Split (' ');
				if (splitted.Length == 2)
				{
					curFrame.ScaleX = decimal.Parse (splitted[0], CultureInfo.InvariantCulture);
					curFrame.ScaleY = decimal.Parse (splitted[1], CultureInfo.InvariantCulture);
				}
			}
			else
			{
				if (lastFrame != null)
				{
					curFrame.ScaleX = lastFrame.ScaleX;
					curFrame.ScaleY = lastFrame.ScaleY;
				}
			}
		}
        
		/// <summary>
		/// A non-empty value is parsed as an invariant-culture decimal; empty text copies the
		/// previous frame's alpha when there is one.
		/// </summary>
		private void setFrameAlpha (string xmlFrameAlpha, TBAnimationFrame curFrame, TBAnimationFrame lastFrame)
		{
			if (xmlFrameAlpha != null && xmlFrameAlpha.Length > 0)
			{
				curFrame.Alpha = decimal.Parse (xmlFrameAlpha, CultureInfo.InvariantCulture);
			}
			else
			{
				if (lastFrame != null)
				{
					curFrame.Alpha = lastFrame.Alpha;
				}
			}
		}

	}
}
