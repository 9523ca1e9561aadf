using UnityEngine;
using System;
using System.Collections.Generic;

public class AchievementsController
{
	private class Achievement
	{
		public string id;
		public string name;
		public string description;
		public Func<bool> isReached;

		public Achievement(string pId, string pName, string pDescription, Func<bool> pIsReached)
		{
			id = pId;
			name = pName;
			description = pDescription;
			isReached = pIsReached;
		}
	}

	private static AchievementsController instance;

	private HashSet<string> _reporting = new HashSet<string>();

	private Achievement[] _achievements = new Achievement[] {
		new Achievement("achievement_skull_collector", "Skull Collector", "Earn 30 skulls",
			() => Utils.HowMuchScullsEarned() >= 30),
		new Achievement("achievement_eliminator_medals", "Medalist", "Earn 3 medals in eliminator levels",
			() => Utils.CheckIfMedalForLevelsCollected(3)),
		new Achievement("achievement_first_room_passed", "First Room", "Pass every level of the first room",
			() => Utils.CheckStateLevelsOfRoom("1", LevelState.PASSED_1)),
		new Achievement("achievement_monster_hunter", "Monster Hunter", "Kill 100 monsters",
			() => PlayerPrefs.GetInt(Constants.TOTAL_MONSTERS_KILLED_KEY) >= 100),
		new Achievement("achievement_bomb_collector", "Bomb Collector", "Collect 50 bombs in eliminator levels",
			() => PlayerPrefs.GetInt(Constants.TOTAL_COLLECTED_ELIMINATOR_BOMBS_KEY) >= 50),
		new Achievement("achievement_shared", "Sharing", "Share the game",
			() => PlayerPrefs.GetInt(Constants.GAME_WAS_SHARED_KEY) == 1),
		new Achievement("achievement_few_presses", "Economical", "Pass a level with few presses",
			() => PlayerPrefs.GetInt("achievement_few_presses") == 1),
		new Achievement("achievement_level_trick", "Trickster", "Pass a level the special way",
			() => PlayerPrefs.GetInt("achievement_level_trick") == 1)
	};

	public static AchievementsController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AchievementsController();
			}
			return instance;
		}
	}

	public void CheckAchievements()
	{
		foreach (Achievement achievement in _achievements)
		{
			if (_reporting.Contains(achievement.id) || PlayerPrefs.GetInt(Constants.ACHIEVEMENT_PREFIX + achievement.id) == 1 || !achievement.isReached())
			{
				continue;
			}
			Report(achievement);
		}
	}

	private void Report(Achievement pAchievement)
	{
		_reporting.Add(pAchievement.id);
		Social.ReportProgress(pAchievement.id, 100.0, (bool success) => {
			_reporting.Remove(pAchievement.id);
			if (!success)
			{
				return;
			}
			PlayerPrefs.SetInt(Constants.ACHIEVEMENT_PREFIX + pAchievement.id, 1);
			if (InitGame.DEBUG && InitGame.Instance)
			{
				InitGame.Instance.DEBUG_ShowDebugAchievement(pAchievement.name, pAchievement.description);
			}
		});
	}
}
