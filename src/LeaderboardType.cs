/*
 * Leaderboard scopes, numbered from 1, so no member has the value zero.
 */
using UnityEngine;

public enum LeaderboardType {
	TOP = 1,
	AROUNDME = 2,
	FRIENDS = 3,
	LOCATION = 4
}
