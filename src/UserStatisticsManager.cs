/*
 * Keeps a cached map of user statistics, fetched through a network proxy after login and again
 * after the match end report cloud script succeeds. Init must run before the rest: it creates the
 * empty map and wires the handlers. Fetch results replace the map and go to subscribers, and
 * failures pass on the error string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UserStatisticsManager
{
	static Dictionary<Enums.UserStat, int> _userStatistics = null;
	/// <summary>
	/// Hands out a copy so callers can't change the cache; before Init the field is null and the
	/// copy constructor throws.
	/// </summary>
	public static Dictionary<Enums.UserStat, int> UserStatistics => new Dictionary<Enums.UserStat, int>(_userStatistics);
	static NetworkUserStatisticsProxy _userStatisticsProxy = new PlayFabUserStatisticsProxy();

	public static event Action<Dictionary<Enums.UserStat, int>> FetchUsersStatisticsSucceeded
	{
		add
		{
			_fetchUserStatisticsSucceeded += value;
		}
		remove
		{
			_fetchUserStatisticsSucceeded -= value;
		}
	}
	static event Action<Dictionary<Enums.UserStat, int>> _fetchUserStatisticsSucceeded = null;

	public static event Action<string> FetchUsersStatisticsFailed
	{
		add
		{
			_fetchUsersStatisticsFailed += value;
		}
		remove
		{
			_fetchUsersStatisticsFailed -= value;
		}
	}
	static event Action<string> _fetchUsersStatisticsFailed = null;

	public static void Init()
	{
		_userStatistics = new Dictionary<Enums.UserStat, int>();

		// Removing before adding keeps repeated Init calls from attaching each handler twice.
		LoginManager.UserLoginSucceeded -= FetchUserStatistics;
		_userStatisticsProxy.FetchUserStatisticsSucceeded -= HandleFetchUserStatisticsSucceeded;
		_userStatisticsProxy.FetchUserStatisticsFailed -= RaiseFetchUserStatisticsFailed;
		CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;

		LoginManager.UserLoginSucceeded += FetchUserStatistics;
		_userStatisticsProxy.FetchUserStatisticsSucceeded += HandleFetchUserStatisticsSucceeded;
		_userStatisticsProxy.FetchUserStatisticsFailed += RaiseFetchUserStatisticsFailed;
		CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;
	}

	/// <summary>
	/// The ignored parameter lets this method subscribe to the login event directly.
	/// </summary>
	public static void FetchUserStatistics(object notUsed = null)
	{
		_userStatisticsProxy.FetchUserStatistics();

	}

	static void HandleFetchUserStatisticsSucceeded(Dictionary<Enums.UserStat, int> userStats)
	{
		// Replaces rather than merges, so stats missing from a new result then read as 0.
		_userStatistics = userStats;

		if (_fetchUserStatisticsSucceeded != null)
		{
			_fetchUserStatisticsSucceeded(_userStatistics);
		}
	}

	static void RaiseFetchUserStatisticsFailed(string error)
	{
		if (_fetchUsersStatisticsFailed != null)
		{
			_fetchUsersStatisticsFailed(error);
		}
	}

	static void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string result)
	{
		if (functionName == Enums.CloudCodeFunctionNames.MatchEndReport)
		{
			FetchUserStatistics();
		}
	}

	public static int GetUserStat(Enums.UserStat stat)
	{
		// A missing key and an uninitialized map both log a warning and return 0, which callers
		// can't tell apart from a real zero.
		int intValue = 0;

		if (_userStatistics != null)
		{
			if (_userStatistics.ContainsKey(stat))
			{
				intValue = _userStatistics[stat];
			}
			else
			{
				Debug.LogWarning("Failed to get user stat. Does not contain key " + stat);
			}
		}
		else
		{
			Debug.LogWarning("Failed to get user stat " + stat + ": user stats is null");
		}

		return intValue;
	}
}
