/*
 * Game-wide constants: service keys, match sizes, reward amounts, mission title strings and
 * per-weapon tables. WeaponInfo.OfType turns a WeaponType into a fire delay and pack size by
 * casting the enum to int and indexing weaponDelay and weaponInPack. Because of that, the enum
 * values, the order of both arrays and their length of seven must stay aligned.
 */
using UnityEngine;

public class Constants
{
	public const string AMPLITUDE_KEY = "YOUR_AMPLITUDE_API_KEY";
	public const string UNITY_ADS_KEY = "YOUR_UNITY_ADS_GAME_ID";
	public const string ADMOB_ADS_INTERSTITIAL = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	public const string ADMOB_ADS_BANNER = "YOUR_ADMOB_BANNER_UNIT_ID";

	public const int OFFLINE_SESSION_LENGTH = 120;
	public const float MULTIPLAYER_TIMEOUT = 60f;

	public const string VERSION = "1.31";

	/// <summary>
	/// GAME_ID is built at compile time from VERSION, so with "1.31" it reads "PlaneWarriors1.31".
	/// Changing VERSION changes this id as well.
	/// </summary>
	public const string GAME_ID =        "PlaneWarriors" + VERSION;
	public const string GPGS_EXPERIENCE =   "YOUR_GPGS_EXPERIENCE_LEADERBOARD_ID";
	public const string GPGS_KILLS =        "YOUR_GPGS_KILLS_LEADERBOARD_ID";
	public const string GPGS_RATING =       "YOUR_GPGS_RATING_LEADERBOARD_ID";
	public const string GAME_SCENE_NAME =                 "Game";
	public const string SCREEN_TEXT_PREFAB = "UI/ScreenText";
	/// <summary>
	/// MatchInfo.Default copies MAX_PLAYERS and MIN_PLAYERS, so with both at 2 a default match is
	/// sized for exactly two players.
	/// </summary>
	public const byte MAX_PLAYERS = 2;
	public const byte MIN_PLAYERS = 2;
	public const float DOUBLE_KILL_DELAY = 3f;
	public const float RATING_WIN  = 5f;
	public const float RATING_LOSE = 1f;
	public const string SORTING_LAYER_PLAYER = "PlayerPlane";
	public const string SORTING_LAYER_ENEMY  = "EnemyPlane";
	public const float MULTIPLAYER_BOT_DIFFICULTY = 0.4f;
	/// <summary>
	/// Missions.SetCompleted adds EXPERIENCE_MISSION and MONEY_MISSION to the player's experience
	/// and coins, but only when the mission is not skipped.
	/// </summary>
	public const int EXPERIENCE_MISSION = 100;
	public const int MONEY_MISSION = 100;
	public const int EXPERIENCE_NETWORK_KILL = 10;
	public const int MONEY_NETWORK_KILL      = 25;
	public const int EXPERIENCE_OFFLINE_KILL = 70;
	public const int MONEY_OFFLINE_KILL      = 15;
	public const int MONEY_NETWORK_WIN       = 500;
	public const int EXPERIENCE_PART_DESTROYED = 5;
	public const int EXPERIENCE_PICKUP_GOT     = 10;
	public const int MONEY_DEAD_HIT = 10;
	/// <summary>
	/// Missions.GetCurrent and CreateNewCurrent keep at most this many missions active at once.
	/// </summary>
	public const int CURRENT_MISSIONS_COUNT = 3;
	public const int MISSION_SKIP_PRICE = 200;
static public Vector2 VECTOR2ZERO = Vector2.zero;


// BASE for missions:

	public const string MISSION_KILL_OFFLINE = "mission_kill_offline";
	/// <summary>
	/// Missions.GetByTitle compares titles with ==, so any of these strings used as a title must
	/// match a title row in the missions data exactly.
	/// </summary>
	public const string MISSION_KILL_ONLINE = "mission_kill_online";
	public const string MISSION_WIN_ONLINE = "mission_win_online";
	public const string MISSION_SURVIVE_WAVES = "mission_survive_waves";
	public const string MISSION_OFFLINE_MAP_ = "mission_offline_map_";
	public const string MISSION_ONLINE_MAP_ = "mission_online_map_";
	public const string MISSION_BUY_BODY = "mission_buy_body";
	public const string MISSION_BUY_TAIL = "mission_buy_tail";
	public const string MISSION_BUY_ENGINE = "mission_buy_engine";
	public const string MISSION_BUY_ENGINECOVER = "mission_buy_engineCover";
	public const string MISSION_BUY_WINGS = "mission_buy_wings";
	public const string MISSION_ONLINE_EARN = "mission_online_earn";
	public const string MISSION_OFFLINE_EARN = "mission_offline_earn";
	public const string MISSION_KILL_EXTRA = "mission_kill_extra";
	public const string MISSION_GET_EXTRA = "mission_get_extra";
	public const string MISSION_OFFLINE_FLIGHT = "mission_offline_flight";
	public const string MISSION_ONLINE_FLIGHT = "mission_online_flight";

	/// <summary>
	/// Both arrays are indexed by (int)WeaponType. For example, RocketGun = 2 gives a delay of 0.5
	/// and 4 per pack, and Slower = 6 gives 0.02 and 100. The arrays are public, static and
	/// mutable, so a write changes every later OfType result.
	/// </summary>
	static public float[] weaponDelay = new float[] { 0.1f, 0.2f, 0.5f, 0.5f, 2.5f, 0.02f, 0.02f };
	static public int[] weaponInPack = new int[] { 100, 6, 4, 2, 5, 100, 100 };

	public class WeaponInfo
	{
		/// <summary>
		/// The setters are private, so only OfType fills these properties.
		/// </summary>
		public WeaponType type { get; private set; }
		public float delay { get; private set; }
		public int inPack { get; private set; }

		/// <summary>
		/// Each call builds a new WeaponInfo. A value cast to WeaponType outside 0..6 indexes past
		/// the arrays and throws IndexOutOfRangeException.
		/// </summary>
		public static WeaponInfo OfType(WeaponType type)
		{
			return new WeaponInfo() {
				type = type,
				delay = weaponDelay[(int)type],
				inPack = weaponInPack[(int)type]
			};
		}
	}

	/// <summary>
	/// Missions uses CURRENT_LEVEL_TMP as the fallback level in mission targets and logs it with
	/// its analytics events. It is a mutable static that starts at 0.
	/// </summary>
	static public int CURRENT_LEVEL_TMP = 0;
	static public int LEVEL_INCREMENT_EXP = 200;


	public enum WeaponType
	{
		/// <summary>
		/// The values are explicit because they are used as array indexes into weaponDelay and
		/// weaponInPack.
		/// </summary>
		MachineGun = 0, ShotGun = 1, RocketGun = 2, AutoRocketGun = 3, LaserGun = 4, Nitro = 5, Slower = 6
	}
}
