/*
 * Holds the six skill indices, SKILL_MAX as their count (which also sizes GameSaveData's skill
 * timers), and each skill's price.
 */
using UnityEngine;
using System;

public class SkillScript : MonoBehaviour {

	public const int SKILL_SPEED_X3 = 0;
	public const int SKILL_RAINBOW = 1;
	public const int SKILL_RAINBOW_UP = 2;
	public const int SKILL_SPEED_X6 = 3;
	public const int SKILL_ATTACK = 4;
	public const int SKILL_THROB = 5;
	public const int SKILL_MAX = 6;

	[Serializable]
	public class Skill {
		// The price in stones, and in scrolls. 0 means it cannot be paid that way.
		public int solderOnePrice;
		public int solderZeroPrice;
	}

	/// <summary>
	/// Indexed by the constants above; the tests pay for speed x3 with its 5 stones, then, once no
	/// stones are left, for rainbow with its 1 scroll.
	/// </summary>
	public Skill[] mSkills = new Skill[] {
		new Skill { solderOnePrice = 5, solderZeroPrice = 1 },
		new Skill { solderOnePrice = 5, solderZeroPrice = 1 },
		new Skill { solderOnePrice = 10, solderZeroPrice = 2 },
		new Skill { solderOnePrice = 10, solderZeroPrice = 2 },
		new Skill { solderOnePrice = 3, solderZeroPrice = 1 },
		new Skill { solderOnePrice = 3, solderZeroPrice = 1 },
	};

	public Skill[] GetSkills() {
		return mSkills;
	}
}
