/*
 * Holds the pet count and each pet's stone price.
 */
using UnityEngine;
using System;

public class PetScript : MonoBehaviour {

	public const int WOLV_LECO = 1;
	public const int WOLV_LILLIPUT = 2;
	public const int PET_COUNT = 4;

	[Serializable]
	public class Injury {
		// Stones for the first level; each level adds 3.
		public int price;
	}

	/// <summary>
	/// Indexed by pet: raising pet 3 from level 9 costs 30 + 9 × 3 = 57 stones.
	/// </summary>
	public Injury[] mInjury = new Injury[] {
		new Injury { price = 10 },
		new Injury { price = 15 },
		new Injury { price = 20 },
		new Injury { price = 30 },
	};

	public Injury[] GetInjury() {
		return mInjury;
	}
}
