/*
 * Keeps player records in a single text file under persistentDataPath, in the form
 * "gametime16,t,gametime30,t,gameScore,n".
 */
using UnityEngine;
using System.Globalization;
using System.IO;

namespace com.seldelix.games.shared.memory
{
	public class MemoryPlayerSaver
	{

		private static string _prefsPath = Application.persistentDataPath + "/PlayerPrefs.pp";

		public static void InitPrefData ()
		{
			// Writes zeros only when the file is missing; LoadPrefData needs the file to exist
			// before it runs.
			if (!File.Exists (_prefsPath)) {
				File.WriteAllText (_prefsPath, string.Format ("gametime16,{0},gametime30,{1},gameScore,{2}", 0, 0, 0));
			}
		}
		
		public static MemoryPlayerPrefs LoadPrefData ()
		{
			string loadedPrefString = File.ReadAllText (_prefsPath);
			MemoryPlayerPrefs loadedPrefs = ParsePrefObject (loadedPrefString);
			return loadedPrefs;
		}
		
		public static void SavePrefObject (int gameScore, float gameTime16, float gameTime30)
		{
			// The invariant culture keeps '.' as the decimal point, for example
			// "gametime16,42.5,gametime30,0,gameScore,800".
			File.WriteAllText (_prefsPath, string.Format (CultureInfo.InvariantCulture, "gametime16,{0},gametime30,{1},gameScore,{2}", gameTime16, gameTime30, gameScore));
		}
		
		public static MemoryPlayerPrefs ParsePrefObject (string parseString)
		{
			MemoryPlayerPrefs player = new MemoryPlayerPrefs ();
			// Reads only the values at positions 1, 3 and 5; the key names in between are never
			// checked.
			string[] split = parseString.Split (',');
			float time1 = float.Parse (split [1], CultureInfo.InvariantCulture);
			float time2 = float.Parse (split [3], CultureInfo.InvariantCulture);
			int score = int.Parse (split [5], CultureInfo.InvariantCulture);
			player.GameTime16 = time1;
			player.GameTime30 = time2;
			player.GameScore = score;
	
			return player;
		}
	}

}
