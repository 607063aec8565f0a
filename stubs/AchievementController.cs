// Stand-in for the achievement and leaderboard service: each report is logged, nothing is sent.
using UnityEngine;

public class AchievementController : MonoBehaviour {

	public enum ACHIEVEMENT {
		weaponLevel1,
		weaponLevelMax,
		storageMax,
		transport1v1,
		transportStorageUp1,
		transportUniqueMax1,
		treasure1,
		treasure3,
		treasure6,
		treasure9,
		towerCheck,
		rank0,
		rank1,
		rank2,
		rank3,
		rank10,
		rankReset,
		gotScroll,
		useSkill,
		skill50,
		skill100,
		skill200,
		days7,
		days30,
		days100,
		rich10m,
		rich100m,
		rich1b,
		rich10b,
		rich10000b,
		richMax,
	}

	public enum LEADER_BOARD {
		typeA,
		typeB,
		typeC,
	}

	public void ReportAchievement(ACHIEVEMENT achievement) {
		Debug.Log("ReportAchievement / " + achievement.ToString());
	}

	public void ReportAchievement(LEADER_BOARD board, long score) {
		Debug.Log("ReportAchievement / " + board.ToString() + " / " + score.ToString());
	}

	public void ReportIncremental(ACHIEVEMENT achievement) {
		Debug.Log("ReportIncremental / " + achievement.ToString());
	}
}
