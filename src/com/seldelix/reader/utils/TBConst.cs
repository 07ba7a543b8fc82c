/*
 * Collects the reader's shared settings in one class: resource paths, several of which are passed
 * to Resources.Load elsewhere, NGUI depth values that set the stacking of panels, and default
 * scene, viewport and screen sizes. It also holds colors, font and language name mappings,
 * notification names and physics defaults. Nearly all members are consts or static readonly values
 * fixed when the class is first initialized; JS_PATH and DebugModeActive are the only writable
 * statics. JS_PATH holds a placeholder message until Init rebuilds it under
 * Application.persistentDataPath. GetFilePathForCustomFontName builds a font file path only for
 * names listed in CUSTOM_FONTS.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace com.seldelix.reader.utils
{


  public class TBConst
  {
    /// <summary>
    /// Sentinel value -1 used to mark a reader version as invalid.
    /// </summary>
    public const float INVALID_READER_VERSION = -1f;
    
    /// <summary>
    /// Being const, this flag and OPTIMIZED_ANIMATION_PARSING are fixed at compile time, so any
    /// branch on them is decided when the code is built.
    /// </summary>
    public const bool OPTIMIZED_BOOK_LOADING_ON = true;

    /// <summary>
    /// The optimized animation parsing option uses an optimized js library. We need to use different js methods. That's why this switch is there. 
    /// </summary>
    public const bool OPTIMIZED_ANIMATION_PARSING = true;

    /// <summary>
    /// path to the debug touch area sprite
    /// </summary>
    public const string DEBUG_TOUCH_AREA = "Images/Debug/touchArea";

    public const string DEBUG_REGION = "Images/Debug/region";

    public const string DEBUG_ATTACHED_OBJECT = "Images/Debug/attachedObject";

    public const string DEBUG_FREE_OBJECT = "Images/Debug/freeObject";

    /// <summary>
    /// The near plane at -100 and far plane at 100 give a clip range of 200 units centered on zero.
    /// </summary>
    public const float CAMERA_NEAR_CLIP_PLANE = -100;

    public const float  CAMERA_FAR_CLIP_PLANE = 100;

    /// <summary>
    /// These codes are uppercase two-letter strings, while
    /// LANGUAGE_CODES_FULL_LANGUEGE_NAME_MAPPING also lists three-letter lowercase ones.
    /// </summary>
    public const string NO_LANGUAGE = "XX";

    public const string DEFAULT_LANGUAGE = "DE";

    /// <summary>
    /// The portrait size is the landscape pair swapped; the default region, viewport and screen
    /// below all match the landscape size of 1024 by 768.
    /// </summary>
    public static readonly Vector2 DEFAULT_LANDSCAPE_SCENE_SIZE = new Vector2(1024, 768);
    public static readonly Vector2 DEFAULT_PORTRAIT_SCENE_SIZE = new Vector2(768, 1024);

    public static readonly Rect DEFAULT_REGION = new Rect(0, 0, 1024, 768);
    public static readonly Rect DEFAULT_VIEW_PORT = new Rect(0, 0, 1024, 768);
    public static readonly Rect DEFAULT_SCREEN = new Rect(0, 0, 1024, 768);

    /// <summary>
    /// Each manual height equals the height of the matching default scene size.
    /// </summary>
    public const int NGUI_MANUAL_HEIGHT_LANDSCAPE = 768;
    public const int NGUI_MANUAL_HEIGHT_PORTRAIT = 1024;

    public const float POPUP_ERROR_TWEEN_SPEED = 0.25f;

    public const string JS_PATH_EXT = "javascript";
    /// <summary>
    /// Each *_IN_UNITY name differs from its plain name only by a trailing underscore.
    /// </summary>
    public const string JQUERY_FILENAME_IN_UNITY = "jquery-1.10.2.min.js_";
    public const string JQUERY_FILENAME = "jquery-1.10.2.min.js";
    public const string TEXTBOOK_JS_FILENAME_IN_UNITY = "textbook.js_";
    public const string TEXTBOOK_JS_FILENAME = "textbook.js";

    /// <summary>
    /// Format string whose {0} receives the script source path.
    /// </summary>
    public const string JS_FORMATED_SCRIPT_TAG = "<script src=\"{0}\" type=\"text/javascript\"></script>";
    public const string HEAD_END_TAG = "</head>";


 

    /// <summary>
    /// The JS_PATH for the javascript cache.
    /// </summary>
    public static string JS_PATH = "TBConst.JS_PATH Undefined. Call TBConst.Init()";

    /// <summary>
    /// Computed once when TBConst is first initialized, unlike JS_PATH, which waits for Init;
    /// AltDirectorySeparatorChar is '/' on every platform.
    /// </summary>
    public static readonly string RECORDED_AUDIO_PATH = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "recordedAudioFiles";


    public const int DISABLE_USERINTERACTION_Z_POSITION = -85;

    public const float LOAD_NEXT_LAYOUT_X_POSITION = 3000;

    // The depth of elements of absolute layout (like control panel)
    public const int READER_DEPTH = 0;
    /// <summary>
    /// NGUI draws higher depth on top, so the values rise from the reader at 0 to popups at 1500;
    /// the sub control panel and the navigation panel share 550.
    /// </summary>
    public const int FREE_OBJECTS_DEPTH = 450;
    public const int CONTROL_PANEL_DEPTH = 520;
    public const int SUB_CONTROL_PANEL_DEPTH = 550;
    public const int NAVIGATION_PANEL_DEPTH = 550;
    public const int GAMES_DEPTH = 600;
    /// <summary>
    /// TBWindowBoxLayout assigns this to its UIPanel, which puts the window bars above games and
    /// below the audio recorder and popups.
    /// </summary>
    public const int WINDOW_BOX_DEPTH = 1300;
    public const int AUDIORECORDER_DEPTH = 1400;
    public const int POPUP_DEPTH = 1500;




    public const string STANDARD_CONTROL_PANEL_PREFAB = "Prefabs/TBReaderControlPanel";
    public const string STANDARD_CONTROL_SUB_PANEL_PREFAB = "Prefabs/TBReaderSubControlPanel";
    public const string STANDARD_TEXTBOOK_CONTROL_PANEL_PREFAB = "Prefabs/TBReaderControlPanelTextbook";
    public const string STANDARD_AUDIO_RECORDER_PREFAB = "Prefabs/TBAudioRecorderUI";


    // Shaders
    public const string SHADER_UNLIT_TRANSPARENT_COLORED = "Unlit/Transparent Colored";

    // Fonts
    public const string FONT_HELVETICA_LIGHT = "HelveticaLight";

    /// <summary>
    /// Maps incoming font names to the names the reader resolves, using the default case-sensitive
    /// comparer. "Optima" is redirected to DEFAULT_FONT_NAME, the lowercase "optima", which can be
    /// referenced before its declaration because it is a const.
    /// </summary>
    public static readonly Dictionary<string, string> FONTNAME_MAPPING_DICT = new Dictionary<string, string>()
      {
          {"Helvetica SE-Regular", "Helvetica"},
          {"Helvetica", "Helvetica"},
          {"Helvetica Neue", "HelveticaNeue"},
          {"Optima", DEFAULT_FONT_NAME},
          {"RotisSemiSans", "RotisSemiSans"},
          {"Rotis Semi Sans", "RotisSemiSans"},
          {"Futura", "Futura"},
          {"Verdana", "Verdana"},
          {"Chalkboard", "Chalkboard"},
          {"ChalkboardSE-Regular", "ChalkboardSE-Regular"},
          {"ChalkboardSE-Bold", "ChalkboardSE-Bold"},
          {"Times New Roman", "Times New Roman"},
          {"Palatino", "Palatino"},
          {"Schulbuch Nord", "SchulbuchNord"},
          {"SchulbuchNord", "SchulbuchNord"}
      };



    // Resources
    public const string TEXTBLADE_PREFAB = "Prefabs/Textblade";
    public const string AUDIO_RECORDER_PREFAB = "Prefabs/AudioRecorderContent";
    public const string NAVIGATION_PANEL_PREFAB = "Prefabs/NavigationPanel/TBNavigationPanel";
    public const string PREFAB_POPUP_OK_CANCEL = "Prefabs/TBPopup";
    public const string PREFAB_POPUP_OK = "Prefabs/TBPopupOK";
    /// <summary>
    /// TBScratchableSprite loads this prefab and requires it to carry ScratchableTexture, UITexture
    /// and BoxCollider components.
    /// </summary>
    public const string SCRATCHABLE_TEXTURE_PREFAB = "Prefabs/ScratchableTexturePrefab";
    public const string PREFAB_BLOCK_USERINTERACTION_ONSCREEN = "Prefabs/BlockUserinteractionOnScreen";

    // free object
    public const string PREFAB_FREE_OBJECT = "Prefabs/FreeObjects/FreeObject";
    public const string PREFAB_LEFT_RIGHT_WALL = "Prefabs/FreeObjects/LeftRightWall";
    public const string PREFAB_TOP_BOTTOM_WALL = "Prefabs/FreeObjects/TopBottomWall";
    public const string PREFAB_CORNER = "Prefabs/FreeObjects/Corner";

    public const string PREFAB_FULLSCREEN_OVERLAY = "Prefabs/Popup/FullscreenOverlay";
    public const string PREFAB_SEARCH_OVERLAY = "Prefabs/Shop/SearchOverlay";
   
    public const string PREFAB_CHANGE_FONTSIZE_SEEKBAR = "Prefabs/UIContolPanel/FontsizeSlider";
    
    public static readonly Vector2 buttonSize = new Vector2(80, 80);
    public static readonly Vector2 buttonMargin = new Vector2(0, 0);
    public static readonly Vector2 buttonMarginToViewPort = new Vector2(10, 10);

    public const string BUTTON_SELECTED_SUFFIX = "_selected";

    public static readonly Vector3 TOP_BOTTOM_WALL_SCALE = new Vector3(1500,250,500);
    public static readonly Vector3 LEFT_RIGHT_WALL_SCALE = new Vector3(250, 1500,500);
    public static readonly Vector3 CORNER_SCALE = new Vector3(150,150,150);

    /// <summary>
    /// Each channel is the hex byte from the trailing comment divided by 255; for example, 0x66 =
    /// 102 gives 0.4.
    /// </summary>
    public static readonly Color BLUE_FONT_COLOR = new Color(102.0f/255.0f,151.0f/255.0f,196.0f/255.0f,1); //6697C4
    /// <summary>
    /// Same RGB as BLUE_FONT_COLOR at half alpha.
    /// </summary>
    public static readonly Color BLUE_FONT_SELECTION_COLOR = new Color(102.0f/255.0f,151.0f/255.0f,196.0f/255.0f,0.5f); //6697C4
    public static readonly Color BLACK_FONT_COLOR = new Color(63.0f/255.0f,62.0f/255.0f,62.0f/255.0f,1); //3F3E3E
    public static readonly Color DARK_BLUE_FONT_COLOR = new Color (97.0f/255.0f, 126.0f/255.0f, 152.0f/255.0f,1); //617E98
    public static readonly Color GREY_FONT_COLOR = new Color(145.0f/255.0f, 145.0f/255.0f, 144.0f/255.0f, 1f); //919190
    /// <summary>
    /// The three-argument Color constructor sets alpha to 1, so these colors are opaque like the
    /// four-argument ones above.
    /// </summary>
    public static readonly Color RED_FONT_COLOR = new Color (195.0f/255.0f, 7.0f/255.0f, 48.0f/255.0f); //C30730
    public static readonly Color BLUE_BUTTON_COLOR = new Color (127.0f/255.0f, 168.0f/255.0f, 205.0f/255.0f); //7FA8CD
    public const string SCREENSHOT_CLOSE_BOOK = "CloseBookScreenshot.png";
    public const float RECORDED_AUDIO_BITRATE = 65847.336f;
    public const string RECORDED_AUDIO_FILE_EXTENSION = ".m4a";

    // Screenshot-related TB paths
    public const string SCREENSHOT_PATH = "screenshots"; 

    /// <summary>
    /// Notification names are plain strings, so senders and listeners must use them exactly as
    /// written.
    /// </summary>
    public const string NOTIFICATION_APP_WILL_GO_TO_BACKGROUND = "OnAppWillGoToBackground";

    public const string NOTIFICATION_AUDIO_RECORDER_STATUS_CHANGED = "OnAudioRecorderStatusChanged";
    public const string NOTIFICATION_AUDIO_RECORDER_RECORD_PERMISSION_CHANGED = "OnAudioRecordPermissionChanged";

    
    public const string MEMORY_GAME_NAME = "Memory";
    public const string PUZZLE_GAME_NAME = "Puzzle";




    public const string ATTACHED_OBJECTS_CURSOR = "ATTACHED_OBJECTS_CURSOR";
    public const float UNITY_TO_NGUI_FACTOR = 384.0f;


    /// <summary>
    /// Keys mix DEFAULT_LANGUAGE "DE", the two-letter "EN" and three-letter lowercase codes; a code
    /// in any other form or case has no entry.
    /// </summary>
    public static readonly Dictionary<string, string> LANGUAGE_CODES_FULL_LANGUEGE_NAME_MAPPING = new Dictionary<string, string>()
    {
      {DEFAULT_LANGUAGE, "Deutsch"},
      {"EN", "Englisch"},
      {"ger", "Deutsch"},
      {"eng", "Englisch"}
    };


    // physics
    public const bool DEFAULT_BECOME_FREE = true;
    public const float DEFAULT_GRAVITY = 9.8f;
    public const float DEFAULT_ELASTICITY = 0.1f;
    public const float DEFAULT_FRICTION = 1.0f;


    // custom fonts
    public const string DEFAULT_FONT_NAME = "optima";
    public const string CUSTOM_FONT_PATH = "fonts";

    /// <summary>
    /// Only names listed here resolve to a file; each value is a file name under CUSTOM_FONT_PATH.
    /// </summary>
    public static readonly Dictionary<string, string> CUSTOM_FONTS = new Dictionary<string, string>()
      {
        {"Stag-Light", "Stag-Light.otf"}
      };
    
    public static string GetFilePathForCustomFontName(string name)
    {
      // For example, "Stag-Light" gives persistentDataPath + "/fonts/Stag-Light.otf". Any unlisted
      // name returns null, and a null name makes ContainsKey throw ArgumentNullException.
      if (CUSTOM_FONTS.ContainsKey(name))
      {
        return (Application.persistentDataPath + Path.AltDirectorySeparatorChar + CUSTOM_FONT_PATH + Path.AltDirectorySeparatorChar + CUSTOM_FONTS[name]);
      }
      else
      {
        return null;
      }
    }
    

    /// <summary>
    /// Writable static flag that any code may change at run time; Init leaves it untouched.
    /// </summary>
    public static bool DebugModeActive = false;

    /// <summary>
    /// Must run before JS_PATH is read, or callers get the placeholder message instead of a path;
    /// calling it again recomputes the path from persistentDataPath.
    /// </summary>
    public static void Init()
    {
      JS_PATH = Application.persistentDataPath + Path.AltDirectorySeparatorChar + JS_PATH_EXT;
    }


  }
}
