/*
 * Paint settings: a streaming-assets directory that ends in a forward slash, an image file path
 * and a gallery name.
 */
using System.IO;
using com.seldelix.games.shared;
using com.norvibex.games.paint;
using UnityEngine;
using com.norvibex.games;

namespace com.seldelix.games.shared.doodle {
	public class PaintConfig : GameConfig {
	    public string Directory = Application.streamingAssetsPath + Path.AltDirectorySeparatorChar;
		public string PaintImageFilePath;
		public string GaleryName = "PaintGallery";
	}
}
