/*
 * Holds one player's stats as settable properties and packs them into a Photon Hashtable under
 * short string keys. WeeklyId's setter turns any non-positive value into 0, and GetHashtable
 * writes a fresh table of the properties each time it is called.
 */
using System.Collections;
using UnityEngine;

public class PlayerStatsProfile
{
	private const string ICON = "Ic";
	private const string GAMER_TAG = "Gt";
	private const string USER_ID = "UI";
	private const string TOTAL_DEATHS = "Td";
	private const string TOTAL_KILLS = "Tk";
	private const string PLAYER_LEVEL = "PL";
	private const string GAMES_WON = "GW";
	private const string GAMES_LOST = "GL";
	private const string HIGHEST_KILL_STREAK = "Hk";
	private const string AVERAGE_KILL_STREAK = "Ak";
	private const string NUMBER_OF_KILL_STREAKS = "Ns";
	private const string FLAGS_CAPTURED = "FC";
	private const string OLIVER_GAMES_COUNT = "OP";
	private const string RIGGS_GAMES_COUNT = "RP";
	private const string ASTORIA_GAMES_COUNT = "AP";
	private const string WIL_GAMES_COUNT = "WP";
	private const string TILLMAN_GAMES_COUNT = "TP";
	private const string TAUNTED_COUNT = "TC";
	private const string KILL_COINS_GATHERED = "Kg";
	private const string KILL_COINS_SPENT = "Ks";
	private const string ACHIEVEMENT_PERCENT = "AC";
	private const string DESCRIPTION = "ds";
	private const string WEEKLYID = "wk";

	private const char DATA_STRING_MEMBER_SPLIT = ';';
	private const char DATA_STRING_VALUE_SPLIT = '=';

	/// <summary>
	/// Starts at -1, a value the WeeklyId setter itself never stores, so reading -1 shows that the
	/// setter has not run yet.
	/// </summary>
	private int _weeklyId = -1;

	public PlayerStatsProfile()
	{

	}		

	public PlayerStatsProfile(ExitGames.Client.Photon.Hashtable profileHash)
	{
	}

	public string UserId { get; set; }

	public string GamerTag { get; set; }

	public string Description { get; set; }

	public int Icon { get; set; }

	public int TotalDeaths { get; set; }

	public int TotalKills { get; set; }

	public int PlayerLevel { get; set; }

	public int GamesWon { get; set; }

	public int GamesLost { get; set; }

	public int HighestKillStreak { get; set; }

	public int MinutesPlayed { get; set; }

	public int FlagCaptureTotal { get; set; }

	public int TauntedCount { get; set; }

	public float AchievementsEarnedPercent { get; set; }	

	public int WeeklyId
	{
		get
		{
			return _weeklyId;
		}
		set
		{
			// For example, 12 stays 12, while 0 or -3 become 0.
			if (value > 0)
			{
				_weeklyId = value;
			}
			else
			{
				_weeklyId = 0;
			}
		}
	}

	/// <summary>
	/// Returns hash[key] cast to T when the key exists and the cast value is not null, and
	/// defaultValue otherwise; a stored value of another type makes the cast throw
	/// InvalidCastException.
	/// </summary>
	private T ParseHash<T>(ExitGames.Client.Photon.Hashtable hash, string key, T defaultValue)
	{
		return (hash.ContainsKey(key) && (T) hash[key] != null ? (T) hash[key] : defaultValue);
	}

	public ExitGames.Client.Photon.Hashtable GetHashtable()
	{
		// Value-type properties are boxed into the table, and null strings are stored as null
		// values under their key rather than left out.
		ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable
		{
			{ICON, Icon},
			{GAMER_TAG, GamerTag},
			{USER_ID, UserId},
			{TOTAL_DEATHS, TotalDeaths},
			{TOTAL_KILLS, TotalKills},
			{PLAYER_LEVEL, PlayerLevel},
			{GAMES_WON, GamesWon},
			{GAMES_LOST, GamesLost},
			{HIGHEST_KILL_STREAK, HighestKillStreak},
			{FLAGS_CAPTURED, FlagCaptureTotal},
			{TAUNTED_COUNT, TauntedCount},
			{ACHIEVEMENT_PERCENT, AchievementsEarnedPercent},
			{DESCRIPTION, Description},
			{WEEKLYID, WeeklyId}
		};
		return customProperties;
	}
}
