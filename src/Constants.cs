using System;

namespace PoRoBa
{
    /// <summary>
    /// provides the system constant settings.
    /// Containes the values read from the config file.
    /// </summary>
    public class Constants
    {
        //! THIS IS THE VERSION NUMBER OF THE USED SAVE SYSTEM
        /** All savegames also containg this number and all savegames with another version number are not
		* readable -> they are not shown in the campaign select screen anymore    */
        public static byte VERSION_NUMBER = 27;
        /// <summary>
        /// Counterpart of VERSION_NUMBER for the skin format. A public static field, not const, so
        /// it can be set after the build, as the summary says for values read from the config file.
        /// </summary>
        public static byte SKIN_VERSION_NUMBER = 3;
        /// <summary>
        /// When false, the intro sequence is skipped.
        /// </summary>
        public static bool SHOW_INTRO = true;
        /// <summary>
        /// How long the logo shows at the start, in milliseconds; the loading time counts towards it.
        /// </summary>
        public static int LOGO_SHOW_TIME = 1200;
        /// <summary>
        /// Off by default. Like every field here it is a mutable static, so a value set at runtime
        /// holds for the whole process.
        /// </summary>
        public static bool MENU_SHOCKS = false;

        //! the colors that depends on owner of the entity
        public static GAPIcolor[] TEAM_COLORS = new GAPIcolor[] {
                                                                GAPIcolor.Blue, GAPIcolor.Red,
                                                                GAPIcolor.Yellow, GAPIcolor.Green
                                                            };
        //! the colors that depends on owner of the entity - fade when turring gray
        public static GAPIcolor[] TEAM_COLORS_DYM = new GAPIcolor[] {GAPIcolor.DynBlue, GAPIcolor.DynRed,
                                                                        GAPIcolor.DynYellow, GAPIcolor.DynGreen
                                                                    };

        //! the colors by phisical reach
        public static GAPIcolor[] ATTACK_TYPE_COLORS = new GAPIcolor[] {
                                                                    GAPIcolor.GrayRed, GAPIcolor.GrayYellow,
                                                                    GAPIcolor.GrayGreen, GAPIcolor.GrayBlue
                                                                };

        /// <summary>
        /// Pixel format of the loaded skin image. It is false by default, so 565 coding is assumed
        /// unless set.
        /// </summary>
        public static bool LOADED_CODING_IS_555 = false;
        /// <summary>
        /// Pixel format of the device display. Comparing it with LOADED_CODING_IS_555 tells whether
        /// loaded pixels must be converted.
        /// </summary>
        public static bool LOCAL_CODING_IS_555 = false;

        /// <summary>
        /// the color that will be unseen on the skin image.
        /// </summary>
        public static ushort TRANSP_COLOR = 63519;
        /// <summary>
        /// if goes one or more color bands below the TRANSP_COLOR then each pixel will have 50%.
        /// </summary>
        public static ushort TRANSP_THRESHOLD = 230;
        /// <summary>
        /// the value that semi transparent pixels have if displayed without additional alpha.
        /// </summary>
        public static ushort COLOR_SemiTransAdd = 15855;

        /// <summary>
        /// the faded shadow colors that is displayed over the dark gray edges.
        /// </summary>
        public static ushort COLOR_EdgeUnseenTransAdd = 7399;

        /// <summary>
        /// the difficulty level term -> higher number more difficult.
        /// </summary>
        public static byte DIFFICULTY_LEVEL = 1;
        //! the level gain per difficulty step for enemys.
        public static sbyte[] DIFFICULTY_ENEMY_LEVEL_DELTAS = new sbyte[] {-1, 0, 1};
        //! the level gain per difficulty step for allys
        public static sbyte[] DIFFICULTY_ALLY_LEVEL_DELTAS = new sbyte[] {1, 0, 0};
        //! the quicksave amounts for all difficulty levels.
        public static short[] DIFFICULTY_QUICKSAVE_AMOUNTS = new short[] {99, 20, 4};
        //! auto quit save flag -> make the states quit save and open on next entering.
        public static bool AUTO_QUIT_SAVE = true;

        //! on rear (or well sideattack) backstab increases damages with this factor
        public static float BACKSTAB_FACTOR = 5.0f;
        //! on side attack damages are multiplied with this factor
        public static float SIDEATTACK_FACTOR = 2.5f;
        //! critical hit damage factor
        public static float CRITICAL_HIT_DAMAGE_FACTOR = 1.2f;
        //! critical hit armor belittle
        public static float CRITICAL_HIT_ARMOR_FACTOR = 0.0f;
        //! class constant referenced by all entities - is the factor their armor belittle by a hit of their type
        public static float[] RESISTENCY_ARMOR_FACTORS = new float[] { 0f, 0.5f, 1.0f, 1.5f, 30f };
        //! class constant referenced by all entities - attack effectivity factors -> vs. their resistency's (weakness)
        public static float[] RESISTENCY_EFFECT_FACTORS = new float[] { 2f, 1.5f, 1.0f, 0.5f, 0f };

        /// <summary>
        /// general level raise for heroes
        /// </summary>
        public static float GENERAL_LEVEL_GAIN = 1.07f;
        //! talent dependent character base stat gains
        public static float AP_LEVEL_GAIN = 1.01f;
        /// <summary>
        /// Per-level multiplier, compounding like GENERAL_LEVEL_GAIN: after 10 levels 1.02^10 is
        /// about 1.22, so SP grows by roughly 22%.
        /// </summary>
        public static float SP_LEVEL_GAIN = 1.02f;
        /// <summary>
        /// Grows slowest of the talent gains: 1.01^10 is about 1.105, only +10.5% after 10 levels.
        /// </summary>
        public static float SEE_RANGE_LEVEL_GAIN = 1.01f;
        //! talent tree gains
        public static byte HERO_TALENT_GENERAL_LEVELS = 1;
        /// <summary>
        /// Pairs with HERO_TALENT_GENERAL_LEVELS. Both are bytes, so 255 is the largest value they
        /// can hold.
        /// </summary>
        public static byte HERO_TALENT_TALENT_LEVELS = 1;
        //! for all change/raise constants - the lower, the changes are more dramatic
        /** Also effects [deprecated] creation costs **/
        public static float ENHANCEMENT_GAIN = 0.15f;

        //! the known reach trees
        public static ReachTree reachTree = new ReachTree();

        //! shared random number generator
        public static Random randomizer = new Random();

        //! name of Hero 04
        public static String HERO_NAME = "*KoMaXX*";

        //! frames a tool tip waits for a first displaying
        public static ushort TOOL_TIP_FRAMES = 20;

        //! panning speed of TWO-Popup-Windows (Promote/Deck ::Building Screen)
        public static float PANNING_SPEED_FACTOR = 1.5f;

        //when an element rises in inventory - it gets the starting gain
        public static bool FLOAT_PAN = true;
        //! threshold of target and position offset
        public static byte FLOAT_THRESHOLD = 1;
        //! starting value by raising
        public static float FLOAT_START_GAIN = 1.6f;
        //! attenuation while raising
        public static float FLOAT_ATTENUATION = 0.95f;
        //! attenuation while dropping
        public static float FLOAT_BOUNCE_ATTENUATION = 0.8f;

        /// <summary>
        /// When true, a promotion adds an asterisk to the unit's name. Off by default.
        /// </summary>
        public static bool PROMOTE_ADD_ASTERISK = false;

        //! the animator sleep - default value for new animators
        public static short ANIMATOR_SLEEP = 40;
        //! predefined values for choice
        public static short[] ANIMATOR_SLEEPS = new short[] { 120, 80, 40, 20, 0 };

        //! ticks to wait until goes animated tiles (should be in a global animation class) - basic value
        public static ushort ANIMATION_DELAY_TILE = 3;
        //! GraphicObjects are always turning faster, ticks until a tile goes the next frame
        public static ushort ANIMATION_DELAY_GRAPHIC_OBJECT = 6;

        //! the ticks until an entity goes a tile forward while movement - the basic value
        public static ushort MOVEMENT_SPEED = 6;
        //! alternative setting
        public static ushort[] MOVEMENT_SPEEDS = new ushort[] { 1, 3, 6, 10, 15 };

        //! the ticks until an entity goes a tile forward while projectile flying - the basic value
        public static ushort PROJECTILE_SPEED = 7;
        //! alternative setting
        public static ushort[] PROJECTLE_SPEEDS = new ushort[] { 2, 4, 7, 11, 16 };

        //! decorational livings path length per round
        public static byte DECO_LIVING_MOVE_PER_ROUND = 1;

        //! livings rest while their destination animations -> they stop friquently
        public static short DECO_LIVING_REST_DELAY = 40;

        //! the default behavior - round of result "screens" (effects/particulations)
        public static byte RESULT_DISPLAY_ROUNDS = 40;
        //! until critical hit magic - ask face
        public static byte CRITICAL_PARTICULATION_DELAY = 5;

        /// <summary>
        /// Enables drawing the team-coloured shadow. Colours are indexed by owner like TEAM_COLORS,
        /// which has 4 entries, so owner indices run 0 to 3.
        /// </summary>
        public static bool DRAW_TEAM_SHADOW = true;

        //! how many characters will be held in the next round characters list in a game state
        public static byte NEXT_CHARS_NUMBER = 7;
        //! array size (messages) of a loggers message buffer
        public static ushort LOGGER_BUFFER_SIZE = 100;
        //! how many entries will be shown on a logger frame
        public static ushort LOG_FRAME_ENTRIES = 30;

        //! define if use slide transitions between fast states
        public static bool MAKE_TRANSITIONS = true;
        //! names of all effect types in array
        public static string[] EFFECT_TYPE_NAMES = new string[] {"blunt", "sharp", "elemental", "magic"};

        //! the number of horizontal displayed tiles on the screen
        public static byte DISPLAYED_TILES_H = 11;
        //! the number of vertical displayed tiles on the screen
        public static byte DISPLAYED_TILES_V = 11;

        //! the horizontal pixel count of the screen
        public const int SCREEN_PIXEL_H = 240;
        //! the vertical pixel count of the screen
        public const int SCREEN_PIXEL_V = 320;
        //! the most levels a hero talent can be raised
        public static sbyte MAX_LEVELS_PER_TALENT = 5;

        //! the horizontal pixel count of a tile
        public static byte TILE_PIXELS_H = 24;
        //! the vertical pixel count of a tile
        public static byte TILE_PIXELS_V = 24;
        //! the horizontal pixel size of a tile detail rectangle
        public static byte DETAIL_PIXELS_H = 30;
        //! the vertical pixel size of a tile detail rectangle
        public static byte DETAIL_PIXELS_V = 30;

        //! width of the monomail brief control on the camp screen
        public static ushort CAMP_BRIEF_WIDTH = 200;
        //! width of the monomail brief control on the map screen
        public static ushort MAP_BRIEF_WIDTH = 200;

        //! filename of the constants to be read from file
        public static string CONSTANTS_FILE_NAME = "config.cfg";
        //! filename of the saving file while exit (all campaign informations getting lost while map)
        public static string AUTO_SAVE_FILE_NAME = "quit_save.pos";
        //! file name of samegame saving file
        public static string QUICK_SAVE_NAME = "quicksave.pos";
        //! file name of saving a map that is finished
        public static string MAP_FINISHED_SAVE_NAME = "end";

        //! sequences/campaign file spesification
        public static string DIRECTORY_CAMPAIGN = "campaigns";
        //! saves directory
        public static string DIRECTORY_SAVES = "saves";

        //! base skin to use
        public static string DEFAULT_SKIN = "PoRoBa.ressources.defaultSkin.skn";


    }//Constants
}//PoRoBa
