/*
 * Holds balance constants for treasures, transports, skills and the tower, and the price and
 * growth of each treasure.
 */
using UnityEngine;
using System;

public class PropertyScript : MonoBehaviour {

	/// <summary>
	/// TREASURE_COUNT and TRANSPORTS_COUNT also size GameSaveData's arrays and the keys it saves,
	/// so changing them changes what is loaded.
	/// </summary>
	public const int TREASURE_COUNT = 9;

	public const int TRANSPORTS_COUNT = 5;
	public const int TRANSPORTS_RADIAL_DC = 4;
	public const int TRANSPORTS_UPGRADE_DC_LEVEL = 20;
	public const int TRANSPORTS_RADIAL_DC_LEVEL = 40;

	// Seconds a skill runs.
	public const float STATUSES_SKILL_COOLTIME = 30.0f;

	// Seconds of the tower cooldown, and the stones that restart it.
	public const float STATUSES_TOWER_COOLTIME = 3600.0f;
	public const int STATUSES_TOWER_CLOCK_FEE = 10;

	// Height of floor n: n ^ STATUSES_TOWER_HEIGHT × STATUSES_TOWER_HEIGHT_COEFFICIENT.
	public const float STATUSES_TOWER_HEIGHT = 1.5f;
	/// <summary>
	/// Floor 2 is 2^1.5 × 10 ≈ 28.3 and floor 3 ≈ 51.96; the tests expect heights 10, 28 and 51, so
	/// the fraction is cut off.
	/// </summary>
	public const float STATUSES_TOWER_HEIGHT_COEFFICIENT = 10.0f;

	public const float STATUSES_TOWER_CLIMB_PER_DEFAULT = 0.1f;
	public const float STATUSES_TOWER_CLIMB_PER_OFFSET = 0.05f;
	public const float STATUSES_TOWER_CLIMB_PER_DENOMINATOR = 20.0f;
	public const float STATUSES_TOWER_DESCEND_PER_DEFAULT = 0.2f;
	public const float STATUSES_TOWER_DESCEND_PER_OFFSET = 0.1f;
	public const float STATUSES_TOWER_DESCEND_PER_DENOMINATOR = 10.0f;

	[Serializable]
	public class TreasureManual {
		// The price, and what an owned treasure grows by each second.
		public ulong gold;
		public ulong silver;
	}

	/// <summary>
	/// Indexed like GameSaveData.m_ulTreasures: treasure 0 costs 1000 and grows by 1 a second, so
	/// the tests expect 1002 after two seconds.
	/// </summary>
	public TreasureManual[] mTreasureManual = new TreasureManual[] {
		new TreasureManual { gold = 1000, silver = 1 },
		new TreasureManual { gold = 5000, silver = 4 },
		new TreasureManual { gold = 20000, silver = 15 },
		new TreasureManual { gold = 100000, silver = 60 },
		new TreasureManual { gold = 500000, silver = 250 },
		new TreasureManual { gold = 2000000, silver = 900 },
		new TreasureManual { gold = 10000000, silver = 4000 },
		new TreasureManual { gold = 50000000, silver = 18000 },
		new TreasureManual { gold = 200000000, silver = 65000 },
	};

	public TreasureManual[] GetTreasureManual() {
		return mTreasureManual;
	}
}
