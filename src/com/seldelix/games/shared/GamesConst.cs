/*
 * Holds the constants shared by the games: the overlay z position, a default safe zone, and
 * resource paths for images, sounds, prefabs and fonts. The fields are static but not readonly, so
 * any code can reassign them.
 */
using UnityEngine;

namespace com.seldelix.games.shared
{
	public class GamesConst
	{
		public GamesConst ()
		{
		}
        public static int GAMES_OVERLAY_Z_POSITION = -600;
        public static Vector2 DEFAULT_SAFE_ZONE = new Vector2(1024,768); //this is the standard iPad ratio
        public static string GAMES_RESSOURCES_PATH = "Images/Games/";

		public static string FONTS_FOLDER="Fonts/";

        //IMAGES
        //MEMORY
        public static string DEFAULT_MEMORY_BACKGROUND = GamesConst.GAMES_RESSOURCES_PATH+"Fallback_BG";
        /// <summary>
        /// These paths are built from GAMES_RESSOURCES_PATH when the type initializes, in textual
        /// order, so that field must stay declared above them. If it were moved below, it would
        /// still be null at that point, and Fallback_CB would lose its Images/Games/ prefix.
        /// </summary>
        public static string DEFAULT_MEMORY_CARD_BACKGROUND = GamesConst.GAMES_RESSOURCES_PATH + "Fallback_CB";
        public static string DEFAULT_MEMORY_16_CARDS_BUTTON = GamesConst.GAMES_RESSOURCES_PATH + "Reader_Memo_UI_16"; //minimum amount of cards
        public static string DEFAULT_MEMORY_30_CARDS_BUTTON = GamesConst.GAMES_RESSOURCES_PATH + "Reader_Memo_UI_30"; //maximum amount of cards
        public static string DEFAULT_MEMORY_HIGH_SCORE_IMAGE = GamesConst.GAMES_RESSOURCES_PATH + "Reader_Memo_UI_Best";
        public static string DEFAULT_MEMORY_CLOSE_BUTTON = GamesConst.GAMES_RESSOURCES_PATH + "close";
        public static string DEFAULT_MEMORY_BLACKBOARD = GamesConst.GAMES_RESSOURCES_PATH + "Reader_Memo_UI_Tafel";

        //SOUND
        public static string DEFAULT_MEMORY_ON_CARD_FLIP_OPEN_SOUND = GamesConst.GAMES_RESSOURCES_PATH + "click";
        /// <summary>
        /// The open, close and pair-found sounds all resolve to the same click asset; only the
        /// finished sound differs.
        /// </summary>
        public static string DEFAULT_MEMORY_ON_CARD_FLIP_CLOSE_SOUND = GamesConst.GAMES_RESSOURCES_PATH + "click";
        public static string DEFAULT_MEMORY_ON_CARD_PAIR_FOUND_SOUND = GamesConst.GAMES_RESSOURCES_PATH + "click";
        public static string DEFAULT_MEMORY_ON_GAME_FINISHED_SOUND = GamesConst.GAMES_RESSOURCES_PATH + "memory";

        /// <summary>
        /// Unlike the entries above, this path is not under GAMES_RESSOURCES_PATH.
        /// </summary>
        public static string DEFAULT_GAME_CLOSE_BUTTON = "Prefabs/GameCloseButton";

		public static string FONT_HELVETICA_LIGHT="HelveticaLight";
	}
}
