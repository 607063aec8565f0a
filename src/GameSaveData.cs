/*
 * Keeps the player's progress and copies it to and from EncryptedPlayerPrefs, one key per field
 * and, for arrays, the key prefix plus the element index, such as pref_scripts_skill_3. LoadData
 * gives 0, 0.0 or false for any value that is missing, fails its check or does not parse, so empty
 * prefs load as all zeros rather than as ResetData's level-1 weapon and storage. SaveData writes
 * only to PlayerPrefs' memory; nothing reaches storage until PlayerPrefs.Save runs.
 */
using UnityEngine;
using System;

/// <summary>
/// The player's progress. LoadData and SaveData keep every field in EncryptedPlayerPrefs, 64-bit
/// values as strings.
/// </summary>
[Serializable]
public class GameSaveData {

	public int m_iWeaponLevel;
	public int m_iStorageLevel;
	public int m_iTowerLevel;
	public int m_iStones;
	public int m_iScrolls;
	public int m_iDay;
	/// <summary>
	/// Money, chests and sell rate are unsigned 64-bit, beyond what SetInt's int can hold, so they
	/// are saved as decimal strings and read back by GetULong.
	/// </summary>
	public ulong m_lMoney;
	public ulong m_lChests;
	public ulong m_lSellPerSecond;
	public float m_fTowerCooltime;
	/// <summary>
	/// DateTime ticks in 100-nanosecond units; the tests compare the saved value against
	/// DateTime.UtcNow.Ticks.
	/// </summary>
	public long m_lLastSaveTick;
	public bool m_bDisableBatterySave;
	public bool m_bBGMMuted;
	public bool m_bSoundMuted;
	/// <summary>
	/// Each array must keep the length of its constant, because LoadData and SaveData loop to the
	/// constant and not to the array's Length.
	/// </summary>
	public float[] m_fSkillTimer = new float[SkillScript.SKILL_MAX];
	public ulong[] m_ulTreasures = new ulong[PropertyScript.TREASURE_COUNT];
	public int[] m_iTransportLevel = new int[PropertyScript.TRANSPORTS_COUNT];
	public int[] m_iPetLevel = new int[PetScript.PET_COUNT];

	public void LoadData() {
		m_iWeaponLevel = EncryptedPlayerPrefs.GetInt("pref_scripts_weapon_level", 0);
		m_iStorageLevel = EncryptedPlayerPrefs.GetInt("pref_scripts_storage_level", 0);
		m_iTowerLevel = EncryptedPlayerPrefs.GetInt("pref_scripts_tower_level", 0);
		m_iStones = EncryptedPlayerPrefs.GetInt("pref_scripts_stones", 0);
		m_iScrolls = EncryptedPlayerPrefs.GetInt("pref_scripts_scrolls", 0);
		m_iDay = EncryptedPlayerPrefs.GetInt("pref_scripts_day", 0);
		m_lMoney = GetULong("pref_scripts_money");
		m_lChests = GetULong("pref_scripts_chests");
		m_lSellPerSecond = GetULong("pref_scripts_sell_per_second");
		// GetFloat has no default argument: a missing or rejected value fails to parse and reads
		// as 0.
		m_fTowerCooltime = EncryptedPlayerPrefs.GetFloat("pref_scripts_tower_cooltime");
		// BalanceController.SavePreferences writes the last save tick under this key.
		long.TryParse(EncryptedPlayerPrefs.GetString("pref_boot_tick"), out m_lLastSaveTick);
		// Booleans are kept as ints, 1 for true; any other stored number reads as false.
		m_bDisableBatterySave = EncryptedPlayerPrefs.GetInt("pref_scripts_battery_save", 0) == 1;
		m_bBGMMuted = EncryptedPlayerPrefs.GetInt("pref_scripts_bgm_muted", 0) == 1;
		m_bSoundMuted = EncryptedPlayerPrefs.GetInt("pref_scripts_sound_muted", 0) == 1;

		for(int i=0; i<SkillScript.SKILL_MAX; ++i) {
			m_fSkillTimer[i] = EncryptedPlayerPrefs.GetFloat("pref_scripts_skill_" + i.ToString());
		}
		for(int i=0; i<PropertyScript.TREASURE_COUNT; ++i) {
			m_ulTreasures[i] = GetULong("pref_scripts_treasure_" + i.ToString());
		}
		for(int i=0; i<PropertyScript.TRANSPORTS_COUNT; ++i) {
			m_iTransportLevel[i] = EncryptedPlayerPrefs.GetInt("pref_scripts_transport_" + i.ToString(), 0);
		}
		for(int i=0; i<PetScript.PET_COUNT; ++i) {
			m_iPetLevel[i] = EncryptedPlayerPrefs.GetInt("pref_scripts_pet_" + i.ToString(), 0);
		}
	}

	/// <summary>
	/// Writes every field but m_lLastSaveTick, which BalanceController.SavePreferences writes.
	/// </summary>
	public void SaveData() {
		EncryptedPlayerPrefs.SetInt("pref_scripts_weapon_level", m_iWeaponLevel);
		EncryptedPlayerPrefs.SetInt("pref_scripts_storage_level", m_iStorageLevel);
		EncryptedPlayerPrefs.SetInt("pref_scripts_tower_level", m_iTowerLevel);
		EncryptedPlayerPrefs.SetInt("pref_scripts_stones", m_iStones);
		EncryptedPlayerPrefs.SetInt("pref_scripts_scrolls", m_iScrolls);
		EncryptedPlayerPrefs.SetInt("pref_scripts_day", m_iDay);
		EncryptedPlayerPrefs.SetString("pref_scripts_money", m_lMoney.ToString());
		EncryptedPlayerPrefs.SetString("pref_scripts_chests", m_lChests.ToString());
		EncryptedPlayerPrefs.SetString("pref_scripts_sell_per_second", m_lSellPerSecond.ToString());
		// SetFloat writes with round-trip formatting, so the same float comes back on load.
		EncryptedPlayerPrefs.SetFloat("pref_scripts_tower_cooltime", m_fTowerCooltime);
		EncryptedPlayerPrefs.SetInt("pref_scripts_battery_save", m_bDisableBatterySave ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("pref_scripts_bgm_muted", m_bBGMMuted ? 1 : 0);
		EncryptedPlayerPrefs.SetInt("pref_scripts_sound_muted", m_bSoundMuted ? 1 : 0);

		for(int i=0; i<SkillScript.SKILL_MAX; ++i) {
			EncryptedPlayerPrefs.SetFloat("pref_scripts_skill_" + i.ToString(), m_fSkillTimer[i]);
		}
		for(int i=0; i<PropertyScript.TREASURE_COUNT; ++i) {
			EncryptedPlayerPrefs.SetString("pref_scripts_treasure_" + i.ToString(), m_ulTreasures[i].ToString());
		}
		for(int i=0; i<PropertyScript.TRANSPORTS_COUNT; ++i) {
			EncryptedPlayerPrefs.SetInt("pref_scripts_transport_" + i.ToString(), m_iTransportLevel[i]);
		}
		for(int i=0; i<PetScript.PET_COUNT; ++i) {
			EncryptedPlayerPrefs.SetInt("pref_scripts_pet_" + i.ToString(), m_iPetLevel[i]);
		}
	}

	/// <summary>
	/// A new player's progress: weapon and storage at level 1, the rest at 0. The three settings
	/// are left as they are.
	/// </summary>
	public void ResetData() {
		// Only memory changes; SaveData must run for the reset to be stored. The arrays are
		// replaced with new ones, so a reference to an old array taken elsewhere keeps the old
		// values.
		m_iWeaponLevel = 1;
		m_iStorageLevel = 1;
		m_iTowerLevel = 0;
		m_iStones = 0;
		m_iScrolls = 0;
		m_iDay = 0;
		m_lMoney = 0;
		m_lChests = 0;
		m_lSellPerSecond = 0;
		m_fTowerCooltime = 0.0f;
		m_lLastSaveTick = 0;
		m_fSkillTimer = new float[SkillScript.SKILL_MAX];
		m_ulTreasures = new ulong[PropertyScript.TREASURE_COUNT];
		m_iTransportLevel = new int[PropertyScript.TRANSPORTS_COUNT];
		m_iPetLevel = new int[PetScript.PET_COUNT];
	}

	/// <summary>
	/// ulong.TryParse sets value to 0 when it fails, so missing, rejected or unparsable text gives
	/// 0.
	/// </summary>
	private static ulong GetULong(string key) {
		ulong value;
		ulong.TryParse(EncryptedPlayerPrefs.GetString(key), out value);
		return value;
	}
}
