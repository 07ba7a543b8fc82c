/*
 * Holds resource paths for a memory game's fallback images, buttons and sounds, all under the
 * Games/ folder, a Fonts/ folder path, and a file-extension helper.
 */
using UnityEngine;

namespace com.next.utils
{
    public class TBFileUtils
    {
        /// <summary>
        /// The derived paths below are concatenated once, when the type is initialized, so
        /// assigning GAMES_RESSOURCES_PATH later does not change them.
        /// </summary>
        public static string GAMES_RESSOURCES_PATH = "Games/";
        public static string FONTS_FOLDER = "Fonts/";

        public static string DEFAULT_MEMORY_BACKGROUND_HD = GAMES_RESSOURCES_PATH + "Fallback_BG_HD";
        public static string DEFAULT_MEMORY_BACKGROUND_SD = GAMES_RESSOURCES_PATH + "Fallback_BG_SD";
        public static string DEFAULT_MEMORY_CARD_BACKGROUND = GAMES_RESSOURCES_PATH + "Fallback_CB";

        public static string DEFAULT_MEMORY_16_CARDS_BUTTON = GAMES_RESSOURCES_PATH + "Reader_Memo_UI_16";
        public static string DEFAULT_MEMORY_30_CARDS_BUTTON = GAMES_RESSOURCES_PATH + "Reader_Memo_UI_30";
        public static string DEFAULT_MEMORY_HIGH_SCORE_IMAGE = GAMES_RESSOURCES_PATH + "Reader_Memo_UI_Best"; 
        public static string DEFAULT_MEMORY_CLOSE_BUTTON = GAMES_RESSOURCES_PATH + "close";
        public static string DEFAULT_MEMORY_BLACKBOARD = GAMES_RESSOURCES_PATH + "Reader_Memo_UI_Tafel";

        /// <summary>
        /// All three card sounds point to the same click resource.
        /// </summary>
        public static string DEFAULT_MEMORY_ON_CARD_FLIP_OPEN_SOUND = GAMES_RESSOURCES_PATH + "click";
        public static string DEFAULT_MEMORY_ON_CARD_FLIP_CLOSE_SOUND = GAMES_RESSOURCES_PATH + "click";
        public static string DEFAULT_MEMORY_ON_CARD_PAIR_FOUND_SOUND = GAMES_RESSOURCES_PATH + "click";
        public static string DEFAULT_MEMORY_ON_GAME_FINISHED_SOUND = GAMES_RESSOURCES_PATH + "memory";
        public static string DEFAULT_GAME_CLOSE_BUTTON = "Prefabs/GameCloseButton";

        /// <summary>
        /// Returns the text after the last dot, e.g. "img/card.png" gives "png" and "file." gives
        /// an empty string, while a path with no dot gives null. A dot in a folder name counts too,
        /// e.g. "a.b/c" gives "b/c".
        /// </summary>
        public static string GetExtension(string path)
        {
            if (path.Contains("."))
            {
                return path.Substring(path.LastIndexOf('.') + 1);
            }
            else
            {
                return null;
            }
        }
    }
}
