/*
 * Static lookup tables that map ranking and achievement enum values to leaderboard and achievement
 * ID strings. HighScore is the only ranking type.
 */
using System.Collections.Generic;

public static partial class RankingConfig
{
	public enum RankingType {
		HighScore,
	}

	// No achievements are defined yet, so ACHIEVEMENT_KEY_DICT stays empty.
	public enum AchievementType {
	}
	
	public static readonly Dictionary<RankingType, string> RANKING_KEY_DICT = new Dictionary<RankingType, string>() {
		{RankingType.HighScore, "YOUR_LEADERBOARD_ID"},
	};
	
	public static readonly Dictionary<AchievementType, string> ACHIEVEMENT_KEY_DICT = new Dictionary<AchievementType, string>() {
	};
}
