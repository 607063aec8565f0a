/*
 * Lists the tower money each of ten ranks needs, from 1,000,000,000,000 for rank 1 down to
 * 30,000,000 for rank 10.
 */
using UnityEngine;
using System;

public class RankScript : MonoBehaviour {

	[Serializable]
	public class Ranking {
		// The tower money that a rank needs.
		public ulong gold;
	}

	// Rank 1 first.
	public Ranking[] mRanking = new Ranking[] {
		new Ranking { gold = 1000000000000 },
		new Ranking { gold = 300000000000 },
		new Ranking { gold = 100000000000 },
		new Ranking { gold = 30000000000 },
		new Ranking { gold = 10000000000 },
		new Ranking { gold = 3000000000 },
		new Ranking { gold = 1000000000 },
		new Ranking { gold = 300000000 },
		new Ranking { gold = 100000000 },
		new Ranking { gold = 30000000 },
	};

	/// <summary>
	/// With 50,000,000 of tower money the tests expect rank 10, the last entry that amount reaches.
	/// </summary>
	public Ranking[] GetRanking() {
		return mRanking;
	}
}
