/*
 * Central table of shared values: event names passed to NotificationCenter, keys for saved game
 * state, display colours, and numeric tuning for bombs, rewards, camera, sound and timing. Every
 * member is const or static, so callers read them as Constants.NAME and never need an instance of
 * the component. The strings act as identifiers, so the string value, not the constant's name, is
 * what must stay fixed. Changing a key string leaves values already saved under the old string
 * unread.
 */
using UnityEngine;

public class Constants : MonoBehaviour {

	public const float LOW_DEVICE_FRONTIER = 960.0f;

	// Ключевые слова для уведомлений.
	public const string PLAY_GAME_NOTIFY     = "PLAY_GAME_NOTIFY";

	/// <summary>
	/// Each notification string equals its constant's name, which keeps them unique. Callbacks are
	/// registered per string, as DecorAnimationController does with PAUSE_DECOR_SOUND_NOTIFY, so
	/// two events sharing one string would fire each other's listeners.
	/// </summary>
	public const string BACK_TO_MAIN_MENU_NOTIFY     = "BACK_TO_MAIN_MENU_NOTIFY";
	public const string BACK_TO_ROOM_SELECTOR_NOTIFY = "BACK_TO_ROOM_SELECTOR_NOTIFY";

	public const string ROOM_OPENED_NOTIFY    = "ROOM_OPENED_NOTIFY";

	public const string START_LEVEL_NOTIFY    = "START_LEVEL_NOTIFY";

	public const string LEVEL_COMPLETED_NOTIFY    = "LEVEL_COMPLETED_NOTIFY";

	public const string PAUSE_COUNTER_NOTIFY    = "PAUSE_COUNTER_NOTIFY";
	public const string RESUME_COUNTER_NOTIFY    = "RESUME_COUNTER_NOTIFY";

	public const string LEVEL_PAUSE_NOTIFY    = "LEVEL_PAUSE_NOTIFY";
	public const string LEVEL_RESUME_NOTIFY   = "LEVEL_RESUME_NOTIFY";

	public const string RESET_LEVEL_NOTIFY    = "RESET_LEVEL_NOTIFY";

	public const string BACK_TO_LEVEL_SELECTOR_NOTIFY = "BACK_TO_LEVEL_SELECTOR_NOTIFY";
	public const string BACK_TO_LEVEL_SELECTOR_FROM_LEVEL = "BACK_TO_LEVEL_SELECTOR_FROM_LEVEL";

	public const string OPEN_SHOP_NOTIFY      = "OPEN_SHOP_NOTIFY";
	public const string CLOSE_SHOP_NOTIFY      = "CLOSE_SHOP_NOTIFY";

	public const string CLOSE_OPTIONS_NOTIFY    = "CLOSE_OPTIONS_NOTIFY";
	public const string CLOSE_INFO_PANEL_NOTIFY = "CLOSE_INFO_PANEL_NOTIFY";

	public const string OPEN_INFO_PANEL_NOTIFY  = "OPEN_INFO_PANEL_NOTIFY";

	public const string SHOOT_CANNON_NOTIFY    = "SHOOT_CANNON_NOTIFY";

	public const string MONSTER_DEAD_NOTIFY    = "MONSTER_DEAD_NOTIFY";

	public const string UPDATE_GLOBAL_TIME_COUNTER    = "UPDATE_GLOBAL_TIME_COUNTER";


	public const string EXPLOSION_NOTIFY    = "EXPLOSION_NOTIFY";

	public const string NEXT_LEVEL_NOTIFY = "NEXT_LEVEL_NOTIFY";

	/// <summary>
	/// Purchase events, one for each of the four shop products.
	/// </summary>
	public const string SMALL_PACK_BOUGHT_NOTIFY = "SMALL_PACK_BOUGHT_NOTIFY";
	public const string BIG_PACK_BOUGHT_NOTIFY   = "BIG_PACK_BOUGHT_NOTIFY";
	public const string UNLIMITED_BOMBS_BOUGHT_NOTIFY = "UNLIMITED_BOMBS_BOUGHT_NOTIFY";
	public const string ADS_REMOVING_BOUGHT_NOTIFY    = "ADS_REMOVING_BOUGHT_NOTIFY";

	public const string FADE_MESSAGE_NOTIFY = "FADE_MESSAGE_NOTIFY";

	public const string UPDATE_ONE_PIECE_OF_LIVE_NOTIFY   = "UPDATE_ONE_PIECE_OF_LIVE_NOTIFY";
	public const string GOAWAY_FLY_NOTIFY   = "GOAWAY_FLY_NOTIFY";

	public const string PAUSE_DECOR_SOUND_NOTIFY   = "PAUSE_DECOR_SOUND_NOTIFY";

	public const string FREE_BOMBS_WAS_ADDED_NOTIFY = "FREE_BOMBS_WAS_ADDED_NOTIFY";

	public const string NAME_BLOOD_POSTFIX = "_bloodPart";
	/// <summary>
	/// Animation name that DamagingObject steps through frame by frame as damage.
	/// DecorAnimationController uses it as the default for its infinite loop.
	/// </summary>
	public const string NAME_ONLY_ONE_ANIMATION = "onlyOneAnimation";

	// ключи на состояния уровней.
	public const string CURRENT_ROOM_KEY = "currentRoom"; // Int, индекс комнаты.
	public const string CURRENT_LEVEL_KEY = "currentLevelKey"; // Int, индекс уровня.
	public const string INITED_KEY = "inited"; // Bool, была ли инициализация. Пока чтобы выключать кровь.

	public const string PREFIX_ROOM_STATE_KEY = "room_"; // Int, 0 - закрыта. 1 - следующий уровень.
	public const string PREFIX_LEVEL_STATE_KEY = "c"; // Int -1 закрыт, 0 999999 кол-во инжекций.

	/// <summary>
	/// Per-level time records use a different prefix from the eliminator's levelEliminTime_, so
	/// keys built by appending the same suffix to each never collide.
	/// </summary>
	public const string PREFIX_LEVEL_TIME_KEY = "levelTime_";

	// Кровь включена или выключена. Int: 0 - выключена, 1 - включена.
	public const string RED_BLOOD_STATE_KEY = "RED_BLOOD_STATE_KEY";

	public const string SOUND_SETTING_KEY = "SOUND_SETTING_KEY";
	public const string MUSIC_SETTING_KEY = "MUSIC_SETTING_KEY";


	/// <summary>
	/// Bomb balance is tracked under three separate keys: current total, total collected and total
	/// spent. The eliminator mode's collected count has its own key further down.
	/// </summary>
	public const string TOTAL_BOMBS_KEY = "SYSTEM_ORAND_ARRAY_KEY";
	public const string TOTAL_BOMBS_COLLECTED_KEY = "ERR_ERR_99112_SYS_KEY";
	public const string TOTAL_BOMBS_SPENT_KEY = "TOTAL_BOMBS_SPENT_KEY";

	public const string LAST_TIME_BOMBS_KEY = "LAST_TIME_BOMBS_KEY";

	public const string LAST_TIME_REWARDED_VIDEO_KEY = "LAST_TIME_REWARDED_VIDEO_KEY";

	public const string HAS_UNLIMITED_BOMBS_KEY = "HAS_ERROR_BUG_KEY";

	public const string HAS_ADS_REMOVING_KEY = "HAS_ERROR_REMOVING_KEY";

	public const string CAN_SEND_ICLOUD_KEY = "CAN_SEND_ICLOUD_KEY";
	public const string SPECIAL_ICLOUD_KEY = "SPECIAL_ICLOUD_KEY";

	public const string TOTAL_MONSTERS_KILLED_KEY = "TOTAL_MONSTERS_KILLED_KEY";

	public const string CAN_WATCH_REWARDED_VIDEO_KEY = "CAN_WATCH_REWARDED_VIDEO_KEY";

	public const string SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY = "SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY";

	public const string WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY = "WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY2";
	public const string SHOULD_TO_LOGIN_IN_SOCIAL_KEY = "SHOULD_TO_LOGIN_IN_SOCIAL_KEY";

	public const string ICLOUD_SAVES_KEY = "ICLOUD_SAVES_KEY";

	public const string ACHIEVEMENT_PREFIX = "achaacha_";


	public const string FIRST_SKIP_OF_BOOT_AD = "FIRST_SKIP_OF_BOOT_AD";

	/// <summary>
	/// These colours are static fields rather than const because a C# const cannot hold a struct
	/// such as Color. All three are white and differ only in alpha: 0.3, 1.0 and 0.82.
	/// </summary>
	public static Color DISABLED_COLOR     = new Color(1, 1, 1, 0.3f);
	public static Color ENABLED_COLOR      = new Color(1, 1, 1, 1.0f );
	public static Color HALF_ENABLED_COLOR = new Color(1, 1, 1, 0.82f);
	/// <summary>
	/// Color32 takes byte channels from 0 to 255, so BLOOD_COLOR is opaque pure red and
	/// NO_BLOOD_COLOR is opaque green (102, 201, 0).
	/// </summary>
	public static Color32 BLOOD_COLOR	   = new Color32(255, 0, 0, 255);
	public static Color32 NO_BLOOD_COLOR   = new Color32(102, 201, 0, 255);

	/// <summary>
	/// The sharing and rating flags each come in a plain and a _LOCAL variant under distinct
	/// strings, so the two are stored separately.
	/// </summary>
	public const string GAME_WAS_SHARED_KEY = "ERROR_404_KEY";
	public const string GAME_WAS_SHARED_LOCAL_KEY = "ERROR_404_LOCAL_KEY";

	public const string GAME_WAS_STARTED_SECOND_TIME_KEY = "GAME_WAS_STARTED_SECOND_TIME_KEY";
	public const string LEVEL_PASSED_WHEN_GAME_WAS_STARTED_SECOND_TIME_KEY = "LEVEL_PASSED_WHEN_GAME_WAS_STARTED_SECOND_TIME_KEY";


	public const string RATING_WAS_SHOWED_KEY = "207_ERROR_WAS_SHOWED_KEY";
	public const string RATING_WAS_SHOWED_LOCAL_KEY = "207_ERROR_WAS_SHOWED_LOCAL_KEY";

	public const string SHOULD_SHOW_RATING_KEY = "SHOULD_SHOW_RATING_KEY";

	public const string DEVICE_ID_KEY = "HASH_DEVICE_KEY";

	public const string VERSION  = "1.0";




	/// <summary>
	/// Eliminator mode mirrors the level keys above with its own prefixes and its own current-index
	/// key, so its records never share a key with the regular levels. Its state prefix e must stay
	/// different from c.
	/// </summary>
	public const string PREFIX_LEVEL_ELIMINATOR_STATE_KEY = "e"; // Int -1 закрыт, 0 999999 кол-во инжекций.

	public const string PREFIX_LEVEL_ELIMINATOR_TIME_KEY = "levelEliminTime_";

	public const string CURRENT_LEVEL_ELIMINATOR_KEY = "currentLevelEliminatorKey"; // Int, индекс уровня отдельный для эликинатора.

	public const string SECOND_TIME_STARTED_GAME_KEY = "SECOND_TIME_STARTED_GAME_KEY";

	public const string OPENED_ELIMINATOR_LEVELS_KEY = "OPENED_ELIMINATOR_LEVELS_KEY";

	public const string TOTAL_COLLECTED_ELIMINATOR_BOMBS_KEY = "COLLECTED_ELIMINATOR_BOMBS_KEY";

	public const string TIMER_TO_GIVE_BOMBS_STARTED = "TIMER_TO_GIVE_BOMBS_STARTED";

	public const string ICLOUD_CHANGED_NOTIFY = "ICLOUD_CHANGED_NOTIFY";





	public const string ADS_FLAG_1 = "ADS_FLAG_1_KEY";
	public const string ADS_FLAG_2 = "ADS_FLAG_2_KEY";







	/// <summary>
	/// Ad unit identifiers: one interstitial, one video and one rewarded-video id for each of the
	/// Apple and Google platforms.
	/// </summary>
	public const string APPLE_INTERSTITIAL_AD_ID = "YOUR_APPLE_INTERSTITIAL_AD_UNIT_ID";
	public const string APPLE_VIDEO_AD_ID = "YOUR_APPLE_VIDEO_AD_UNIT_ID";
	public const string APPLE_REWARDED_VIDEO_AD_ID = "YOUR_APPLE_REWARDED_VIDEO_AD_UNIT_ID";

	public const string GOOGLE_INTERSTITIAL_AD_ID = "YOUR_GOOGLE_INTERSTITIAL_AD_UNIT_ID";
	public const string GOOGLE_VIDEO_AD_ID = "YOUR_GOOGLE_VIDEO_AD_UNIT_ID";
	public const string GOOGLE_REWARDED_VIDEO_AD_ID = "YOUR_GOOGLE_REWARDED_VIDEO_AD_UNIT_ID";






	public const int DEBUG_VERSION = 201;



	/// <summary>
	/// Bomb economy numbers. Read together, HOW_MANY_BOMBS_ADDING bombs every
	/// SECONDS_BETWEEN_ADDING_BOMB seconds means 1 bomb per 90 s, which is 40 bombs an hour.
	/// </summary>
	public const int INITIAL_COUNT_OF_BOMBS = 150;


	public const int SECONDS_BETWEEN_ADDING_BOMB = 90;


	public const int HOW_MANY_BOMBS_ADDING = 1;

	/// <summary>
	/// Sharing and rating both give 50 bombs, the same value as REWARD_VIDEO_OF_BOMBS and
	/// MINIMUM_COUNT_OF_BOMBS_WHEN_SHOW_TIMER. They are separate constants so each can change on
	/// its own.
	/// </summary>
	public const int BOMBS_FOR_SHARING = 50;


	public const int BOMBS_FOR_RATING = 50;

	// We show timer only we has less bombs.
	public const int MINIMUM_COUNT_OF_BOMBS_WHEN_SHOW_TIMER = 50;


	// Save file for iCloud.
	public const string ICLOUD_FILE_NAME_SAVE = "rpmsave";


	/// <summary>
	/// Shop pack sizes; the big pack is three times the small one.
	/// </summary>
	public const int SMALL_PACK_OF_BOMBS = 100;
	public const int BIG_PACK_OF_BOMBS = 300;


	public const int REWARD_VIDEO_OF_BOMBS = 50;

	/// <summary>
	/// 21600 seconds is 6 hours (21600 / 3600).
	/// </summary>
	public const int SECONDS_BETWEEN_REWARDED_VIDEO = 21600;



	public const float MIN_FOR_CAMERA = 4.61f;

	public const float MAX_FOR_CAMERA = 6.15f; 

	/// <summary>
	/// The random sound delay spans 0.01111 to 0.05111 seconds, a spread of 40 ms.
	/// </summary>
	public const float MIN_RANDOM_FOR_SOUND_DELAY = 0.01111f;
	public const float MAX_RANDOM_FOR_SOUND_DELAY = 0.05111f;

	public const float MIN_DELTA_TIME =      0.1f;
	public const float MAX_DELTA_TIME = 	 0.5f;

	public const float AUDIO_TRANSITION_TIME = 0.5f;
	public const float MUSIC_FADE_SPEED = 0.02f;

	public const float MIN_VELOCITY_TO_IGNINE_CANNONBALL = 100.51f;


	public const float SUNRISING_SPEED = 3f;

	public const float FADE_SPEED = 0.1f;

	public const float PAUSE_BEFORE_ACTIVE_SCREEN = 0.37f;
}
