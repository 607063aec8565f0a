/*
 * Holds the game's economy state and rules on one Unity component. It loads and saves a
 * GameSaveData plus per-category promotion timers through EncryptedPlayerPrefs, converts stored
 * chests into money once per second, and prices and applies purchases of weapon, transport,
 * storage, treasure, pet, skill and tower levels. Awake finds the scene components and loads or
 * resets the save, and Start fetches network time. Update drives the one-second tick, which also
 * grows treasures and counts down skill, tower and promotion timers. Network time plus elapsed
 * frame time gives a save timestamp, and the gap since it on resume is taken off the cooldowns.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class BalanceController : MonoBehaviour {

	/// <summary>
	/// Caps used below: stones and scrolls are clamped to them when added, while storage,
	/// transport, pet and tower upgrades are refused once at their cap.
	/// </summary>
	public static int MaxStone = 555555555;
	public static int MaxScroll = 510000000;
	public static int MaxStorageLevel = 215000000;
	public static int MaxSkillLevel = 535000000;
	
	public static int MaxPetLevel = 999;
	public static int MaxTransportLevel = 560000000;
	public static int MaxTowerFloor = 575000000;

	public enum VIEW_MODES {
		TELEPORT,
		PROGRESS,
	}

	public enum TOWER_REWARDS {
		NONE = 0,
		GEM = 1,
		SCROLL = 2,
		SILVER = 3,
	}

	[Serializable]
	public struct InappItemData {
		public string title;
		public int value;
	}

	public GameSaveData mSaveData;
	
	public UsedCouponList mUsedCouponList;
	
	public GoogleIAB mGIAB;
	public AppleIAB mAIAB;
	public List<InappItemData> sInappData = new List<InappItemData> ();

	/// <summary>
	/// Reinforcement chance in percent; IsReinforced compares a roll from 0 to 100 against it, so
	/// 1.5 means about 1.5 in 100.
	/// </summary>
	private float mReinforceProbability = 1.5f;

	/// <summary>
	/// Per-transport income multiplier indexed by transport kind: a transport's income per second
	/// is its level times its entry here.
	/// </summary>
	public int[] mHeightValues = new int[10];
	/// <summary>
	/// Seconds gathered toward the next one-second economy tick in Update; the part above one
	/// second is kept for the next tick.
	/// </summary>
	private float mSellPerSecondTimer = 0.0f;
	private int m_iTowerEnterUnit;
	private int m_iTowerPrizeUnit;
	/// <summary>
	/// Extra chest capacity added on top of GetStorageMax when GetGMoney caps chests; cleared on
	/// reset and refresh.
	/// </summary>
	public ulong mExtraChests;

	/// <summary>
	/// Each money addition in this class clamps to this cap.
	/// </summary>
	public static ulong MaxMoney = 999999999999999999ul;
	/// <summary>
	/// Network time in ticks at a reference moment, 0 while unknown; the current time is this plus
	/// m_fBootTickTimer seconds converted to ticks, and that sum is what gets saved.
	/// </summary>
	private long m_lBootTick = 0;
	private float m_fBootTickTimer = 0.0f;
	/// <summary>
	/// Seconds since the last fetch attempt while the tick is unknown; Update tries again after 10.
	/// </summary>
	private float m_fBootTickRetryTimer = 0.0f;
	/// <summary>
	/// Counts non-forced saves so PlayerPrefs is flushed to disk only on every fifth one.
	/// </summary>
	private long m_lSaveCounter = 0;
	/// <summary>
	/// Set on an offline resume so the next network tick passed to UpdateCenterOfNIST runs the
	/// offline-gap check.
	/// </summary>
	private bool m_bUpdateBootTick = false;
	
	/// <summary>
	/// Remaining seconds per shop promotion category, counted down each tick and by the offline
	/// gap, and stored as one float per index.
	/// </summary>
	public float[] mPromotionTimer;
	public float mPromotionTimeTotal = 0;
	public bool mPromotionReal = false;
	public bool mPromotionProduction = false;
	public bool mPromotionOnKitkat = false;

	private PlayerController mPrefPlayer;
	private PetController mPrefPet;

	private PropertyScript mPrefProperty;
	private SkillScript mPrefSkill;
	private PetScript mPrefPetData;
	private RankScript mPrefRank;

	private BattleUIController mPrefBattleUI;
	private Configuration mPrefConfig;
	private SoundController mPrefSound;
	private GoogleIGAWorks mPrefIGAW;
	private AchievementController mPrefAchievement;
	private Connection mPrefConnection;
	
	/// <summary>
	/// True only during the frame whose Update ran the one-second tick, since Update clears it
	/// first.
	/// </summary>
	public bool m_bMoneyChanged {
		get { return _bMoneyChanged; }
		set { _bMoneyChanged = value; }
	}

	/// <summary>
	/// Set when a skill starts or a skill timer runs out; TimerSkill clears it at the start of each
	/// tick.
	/// </summary>
	public bool m_bSkillChanged {
		get { return _bSkillChanged; }
		set { _bSkillChanged = value; }
	}
	
	/// <summary>
	/// Money actually moved from chests in the last tick, which is less than the rate when chests
	/// ran short.
	/// </summary>
	public ulong m_lLastSellPerSecond {
		get { return _lLastSellPerSecond; }
		set { _lLastSellPerSecond = value; }
	}
	
	/// <summary>
	/// Height gained to the next floor, and below it the height of the current floor's own step,
	/// both from UpdateHeightDifferent and both 0 below floor 1.
	/// </summary>
	public int m_iHeightDiffUp {
		get { return _iHeightDiffUp; }
		set { _iHeightDiffUp = value; }
	}
	
	public int m_iHeightDiffDown {
		get { return _iHeightDiffDown; }
		set { _iHeightDiffDown = value; }
	}	

	/// <summary>
	/// Sum of current treasure sale values, rebuilt each tick; it counts toward net worth in
	/// achievements and the leaderboard.
	/// </summary>
	public ulong m_lTotalTreasureMoney {
		get { return _lTotalTreasureMoney; }
		set { _lTotalTreasureMoney = value; }
	}
	
	/// <summary>
	/// Sum of per-floor gold up to the current floor from CalTotalTowerMoney, compared against the
	/// rank table.
	/// </summary>
	public ulong m_lTotalTowerMoney {
		get { return _lTotalTowerMoney; }
		set { _lTotalTowerMoney = value; }
	}
	
	/// <summary>
	/// 1-based index into the rank table, 0 while no rank is reached.
	/// </summary>
	public int m_iTowerRank {
		get { return _iTowerRank; }
		set { _iTowerRank = value; }
	}
	
	public VIEW_MODES m_eViewMode {
		get { return _eViewMode; }
		set { _eViewMode = value; }
	}
	
	private bool _bMoneyChanged;
	private bool _bSkillChanged;
	private ulong _lLastSellPerSecond;
	private int _iHeightDiffUp;
	private int _iHeightDiffDown;
	private ulong _lTotalTreasureMoney;
	private ulong _lTotalTowerMoney;
	private int _iTowerRank;
	private VIEW_MODES _eViewMode;
	
	void Awake() {
		// The key list must be set before CheckPreferences reads any encrypted preference below.
		if(EncryptedPlayerPrefs.Keys == null) {
			EncryptedPlayerPrefs.Keys = new string[]
			{
				"pref_scripts_id",
				"pref_scripts_pr",
				"pref_scripts_bd",
				"uniqueID",
				"pref_coupon",
			};
		}

		// 스크립트 오브젝트 설정
		mPrefPlayer = GameObject.Find ("PLAYER").GetComponent<PlayerController> ();
		mPrefPet = GameObject.Find ("PET").GetComponent<PetController> ();
		mPrefProperty = GameObject.Find ("DataSheet").GetComponent<PropertyScript> ();
		mPrefSkill = GameObject.Find ("DataSheet").GetComponent<SkillScript> ();
		mPrefPetData = GameObject.Find ("DataSheet").GetComponent<PetScript> ();
		mPrefRank = GameObject.Find ("DataSheet").GetComponent<RankScript>();
		mPrefBattleUI = GameObject.Find ("CameraBattle").GetComponent<BattleUIController>();
		mPrefConfig = GameObject.Find ("AudioController").GetComponent<Configuration> ();
		mPrefSound = GameObject.Find ("AudioController").GetComponent<SoundController> ();
		mPrefIGAW = GameObject.Find ("Scripts").GetComponent<GoogleIGAWorks> ();
		mPrefAchievement = GameObject.Find ("Scripts").GetComponent<AchievementController> ();
		mPrefConnection = GameObject.Find ("Update").GetComponent<Connection> ();

		// A fresh save object, filled from stored preferences by CheckPreferences.
		mSaveData = new GameSaveData();
		
		mUsedCouponList = new UsedCouponList();
		
		// Allocated before CheckPreferences, which writes the saved timers into it.
		mPromotionTimer = new float[ShopController.CATEGORY_PROMOTION_COUNT];
		for(int i=0;i<ShopController.CATEGORY_PROMOTION_COUNT;++i) {
			mPromotionTimer[i] = 0.0f;
		}
		
		CheckPreferences ();

		// A weapon level of 0 is taken as a new player: audio defaults are set, then the whole
		// save is reset and written.
		if(mSaveData.m_iWeaponLevel == 0) {
			if(ScriptTool.init) {
				ScriptTool.SetLocalization ();
			}

			mSaveData.m_bDisableBatterySave = true;
			mSaveData.m_bBGMMuted = false;
			mSaveData.m_bSoundMuted = false;

			ResetSaveData ();
		}

		m_bSkillChanged = false;
		// Income rate, height steps and tower gold are rebuilt from the loaded levels rather than
		// read from the save.
		mSaveData.m_lSellPerSecond = GetTotalSellUnitPrice ();
		m_lLastSellPerSecond = 0;
		mSellPerSecondTimer = 0.0f;

		UpdateHeightDifferent ();
		// Zeroing the rank before CalTotalTowerMoney makes CheckTowerRank scan the full table
		// instead of only ranks better than a stale one.
		m_iTowerRank = 0;
		
		CalTotalTowerMoney ();
	}

	// Use this for initialization
	void Start () {
		// Awake ran without network time, so the tick is first known here when online; offline,
		// Update keeps retrying.
		if(mPrefConnection.IsNetworkConnected()) {
			m_lBootTick = InternetTime.CurrentTickFromNIST().Ticks;
			Debug.Log ("CenterOfNIST Tick = " + m_lBootTick.ToString());
		}

		m_fBootTickTimer = 0.0f;

		// Re-reports achievements the loaded save already qualifies for, using the rank computed
		// in Awake.
		SetAchievement ();
	}
	
	/// <summary>
	/// Takes a network tick supplied from elsewhere, restarts elapsed time from it, and finishes a
	/// pending offline-gap check left by an offline resume.
	/// </summary>
	public void UpdateCenterOfNIST(long _lCenterOfNIST) {
		m_lBootTick = _lCenterOfNIST;
		m_fBootTickTimer = 0.0f;
		if(m_bUpdateBootTick) {
			CheckBootTick();
			m_bUpdateBootTick = false;
		}

		Debug.Log ("CenterOfNIST Tick = " + m_lBootTick.ToString());
	}
	
	void OnApplicationPause(bool pause) {
		if(pause) {
			// The current estimated time is saved as the last save tick and also becomes the new
			// reference point, so later elapsed time counts from the pause.
			mSaveData.m_lLastSaveTick = m_lBootTick + (long)(m_fBootTickTimer * TimeSpan.TicksPerSecond);
			m_lBootTick = mSaveData.m_lLastSaveTick;
			m_fBootTickTimer = 0.0f;
		}
		else {
			// On resume, the time since the pause is only credited if a fresh network tick can be
			// read. Otherwise the tick is cleared so Update keeps retrying, and the offline check
			// waits for UpdateCenterOfNIST.
			if(mPrefConnection.IsNetworkConnected()) {
				m_lBootTick = InternetTime.CurrentTickFromNIST().Ticks;
				m_fBootTickTimer = 0.0f;
				// Credits the time between the pause and now to the tower cooldown and promotion
				// timers.
				CheckBootTick();
			}
			else {
				m_lBootTick = 0;
				m_bUpdateBootTick = true;
			}
		}
	}
	
	/// <summary>
	/// Acts only while no network tick is known. On connect it fetches one and credits the offline
	/// gap; on disconnect it clears the last save tick, so CheckBootTick returns early until a save
	/// tick is stored again.
	/// </summary>
	public void OnInternetConnected(bool bConnected) {

		if(bConnected) {
			if(m_lBootTick == 0) {
				m_lBootTick = InternetTime.CurrentTickFromNIST().Ticks;
				m_fBootTickTimer = 0.0f;
				CheckBootTick();
				m_fBootTickRetryTimer = 0.0f;
			}
		}
		else {
			if(m_lBootTick == 0) {
				mSaveData.m_lLastSaveTick = 0;

				Debug.Log ("OnInternetConnected / No signal, no bootTick.");
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// Cleared every frame so the flag is true only in the frame of a tick.
		m_bMoneyChanged = false;
		
		// Elapsed time accumulates only once a network tick exists; otherwise a fetch is retried
		// every ten seconds while online, and this retry doesn't run CheckBootTick.
		if(m_lBootTick > 0) {
			m_fBootTickTimer += Time.deltaTime;
		}
		else {
			m_fBootTickRetryTimer += Time.deltaTime;

			if (mPrefConnection.IsNetworkConnected() && m_fBootTickRetryTimer > 10.0f) {
				m_lBootTick = InternetTime.CurrentTickFromNIST().Ticks;
				m_fBootTickTimer = 0.0f;
				m_fBootTickRetryTimer = 0.0f;
			}
		}
		
		mPromotionTimeTotal += Time.deltaTime;
		mSellPerSecondTimer += Time.deltaTime;
		if(mSellPerSecondTimer > 1.0f) {
			// Subtracting keeps the remainder, and only one tick runs per frame, so a long frame
			// is caught up over the following frames.
			mSellPerSecondTimer -= 1.0f;
			
			// The ×6 speed skill takes precedence over ×3, so they don't stack; a rate of 40 with
			// only ×3 active moves 120.
			ulong newSellPerSecond = mSaveData.m_lSellPerSecond;
			if(mSaveData.m_fSkillTimer[SkillScript.SKILL_SPEED_X6] > 0.0f) {
				newSellPerSecond *= 6;
			}
			else if(mSaveData.m_fSkillTimer[SkillScript.SKILL_SPEED_X3] > 0.0f) {
				newSellPerSecond *= 3;
			}
			
			if(newSellPerSecond > 0)
			{
				// Chests are the pool money is drawn from: the full amount moves when enough
				// chests exist, nothing when empty, otherwise the rest. For example, 120 due with
				// 50 chests moves 50 and empties the chests.
				if(mSaveData.m_lChests >= newSellPerSecond) {
					mSaveData.m_lChests -= newSellPerSecond;
					mSaveData.m_lMoney += newSellPerSecond;
					if(mSaveData.m_lMoney > MaxMoney) {
						mSaveData.m_lMoney = MaxMoney;
					}
					
					m_lLastSellPerSecond = newSellPerSecond;
					mPrefBattleUI.ShowChestMoneyChanged(newSellPerSecond);
				}
				else if(mSaveData.m_lChests == 0) {
					m_lLastSellPerSecond = 0;
					mPrefBattleUI.ShowChestMoneyChanged(0);
				}
				else {
					mSaveData.m_lMoney += mSaveData.m_lChests;
					if(mSaveData.m_lMoney > MaxMoney) {
						mSaveData.m_lMoney = MaxMoney;
					}
					
					m_lLastSellPerSecond = mSaveData.m_lChests;
					mPrefBattleUI.ShowChestMoneyChanged(mSaveData.m_lChests);
					
					mSaveData.m_lChests = 0;
				}
			}
				
			// Each owned treasure, marked by a nonzero value, gains its silver per tick, and the
			// total is rebuilt from scratch.
			m_lTotalTreasureMoney = 0;
			for(int i=0; i<PropertyScript.TREASURE_COUNT; ++i) {
				if(mSaveData.m_ulTreasures[i] > 0) {
					
					mSaveData.m_ulTreasures[i] += GetTreasureSilver(i);
					
					m_lTotalTreasureMoney += mSaveData.m_ulTreasures[i];
				}
			}
			
			// The tower cooldown drops one second per tick and stops at 0.
			if(mSaveData.m_fTowerCooltime > 0.0f) {
				mSaveData.m_fTowerCooltime = Mathf.Max(mSaveData.m_fTowerCooltime - 1.0f, 0.0f);
			}
			
			
			TimerSkill(1.0f);
			for(int i=0;i<ShopController.CATEGORY_PROMOTION_COUNT; ++i) {
				if(mPromotionTimer[i] > 0.0f) {
					mPromotionTimer[i] = Mathf.Max(mPromotionTimer[i] - 1.0f, 0.0f);
				}
			}
			
			m_bMoneyChanged = true;
			
			// Non-forced save: state is written each tick but flushed to disk on every fifth tick.
			SavePreferences(false);
		}
	}
	
	/// <summary>
	/// Credits real time between the saved tick and the current network tick to the tower cooldown
	/// and promotion timers. For example, ticks 900 seconds apart turn a 600-second cooldown into 0
	/// and a 1,000-second promotion into 100.
	/// </summary>
	private void CheckBootTick() {
		if(mSaveData.m_lLastSaveTick == 0 || m_lBootTick == 0) {
			return;
		}
		// With both ticks known, a pending check is done, whichever caller ran it.
		m_bUpdateBootTick = false;
		
		// A current tick at or before the saved one credits nothing.
		if(m_lBootTick <= mSaveData.m_lLastSaveTick) {
			return;
		}
		
		// Whole seconds, since the integer division drops any fraction of a second.
		long tickGap = (m_lBootTick - mSaveData.m_lLastSaveTick) / TimeSpan.TicksPerSecond;
		
		Debug.Log (tickGap.ToString() + " / [ " + m_lBootTick.ToString() + " - " + mSaveData.m_lLastSaveTick.ToString() + " ]" );
		
		if(mSaveData.m_fTowerCooltime > 0.0f) {
			mSaveData.m_fTowerCooltime = Mathf.Max(mSaveData.m_fTowerCooltime - tickGap, 0.0f);
		}
		// Keeps the cooldown between 0 and its full length; a value outside that range is set to
		// the full length.
		if(mSaveData.m_fTowerCooltime < 0.0f || mSaveData.m_fTowerCooltime > PropertyScript.STATUSES_TOWER_COOLTIME) {
			mSaveData.m_fTowerCooltime = PropertyScript.STATUSES_TOWER_COOLTIME;
		}
		
		for(int i=0;i<ShopController.CATEGORY_PROMOTION_COUNT; ++i) {
			if(mPromotionTimer[i] > 0.0f) {
				mPromotionTimer[i] = Mathf.Max(mPromotionTimer[i] - tickGap, 0.0f);
			}
		}
	}
	
	/// <summary>
	/// Restores a new-game state: clears the save, zeroes derived values and promotion timers,
	/// stamps the last save tick, force-saves, and redraws the battle UI and pet.
	/// </summary>
	public void ResetSaveData() {
		mSaveData.ResetData ();
		
		mSaveData.m_lSellPerSecond = GetTotalSellUnitPrice ();
		mSellPerSecondTimer = 0.0f;
		m_lLastSellPerSecond = 0;
		m_iHeightDiffUp = 0;
		m_iHeightDiffDown = 0;
		m_iTowerEnterUnit = 0;
		m_iTowerPrizeUnit = 0;
		
		for(int i=0; i<ShopController.CATEGORY_PROMOTION_COUNT;++i) {
			mPromotionTimer[i] = 0.0f;
		}

		m_lTotalTreasureMoney = 0;
		m_lTotalTowerMoney = 0;
		// Uses the reference tick without elapsed time; while it is 0, CheckBootTick has no saved
		// tick to compare with.
		mSaveData.m_lLastSaveTick = m_lBootTick;
		m_iTowerRank = 0;
		
		mPromotionTimeTotal = 0.0f;
		mExtraChests = 0;

		SavePreferences ();
		
		mPrefBattleUI.RefreshUI ();
		mPrefPet.ShowPet ();
		
		mPromotionProduction = false;
	}

	/// <summary>
	/// Rebuilds values derived from the save after it changed, stamps the current estimated time
	/// and force-saves. Rank is zeroed before CalTotalTowerMoney so it is found again from the full
	/// table.
	/// </summary>
	public void RefreshSaveData() {
		mSaveData.m_lSellPerSecond = GetTotalSellUnitPrice ();
		mSaveData.m_lLastSaveTick = m_lBootTick + (long)(m_fBootTickTimer * TimeSpan.TicksPerSecond);
		mSellPerSecondTimer = 0.0f;
		m_lLastSellPerSecond = 0;

		UpdateHeightDifferent ();

		m_lTotalTreasureMoney = 0;
		m_iTowerRank = 0;

		CalTotalTowerMoney ();

		mExtraChests = 0;

		mPrefBattleUI.RefreshUI ();
		mPrefPet.ShowPet ();

		SavePreferences ();
	}

	/// <summary>
	/// Loads the save and promotion timers, then sets localization from the stored language code.
	/// </summary>
	public void CheckPreferences() {
		
		mSaveData.LoadData ();

		for (int i=0; i<ShopController.CATEGORY_PROMOTION_COUNT; ++i) {
			mPromotionTimer[i] = EncryptedPlayerPrefs.GetFloat("pref_scripts_pt_" + i.ToString());
		}

		// When called from Awake the network tick is still 0, so a missing last save tick stays 0
		// here.
		if(mSaveData.m_lLastSaveTick == 0) {
			mSaveData.m_lLastSaveTick = m_lBootTick;

			Debug.Log("CheckPreferences / No bootTick / Fetch. " + mSaveData.m_lLastSaveTick.ToString());
		}
		else {
			Debug.Log ("CheckPreferences / Saved bootTick / " + mSaveData.m_lLastSaveTick.ToString());
		}

		// A stored code of 0 means none was saved, so default localization runs.
		int languageCode = EncryptedPlayerPrefs.GetInt("pref_language", 0);
		if(languageCode == 0)
		{
			Debug.Log ("INIT LAN / NEW PLAYER.");
			ScriptTool.SetLocalization();
		}
		else {
			ScriptTool.SetLocalization((LANGUAGES)languageCode);
		}
	}

	/// <summary>
	/// Writes the save, the current estimated network time and the promotion timers. A forced call
	/// flushes PlayerPrefs and restarts the count; a non-forced call flushes only on every fifth
	/// call.
	/// </summary>
	public void SavePreferences(bool isForceSave = true) {

		mSaveData.SaveData ();

		EncryptedPlayerPrefs.SetString ("pref_boot_tick", (m_lBootTick + (long)(m_fBootTickTimer * TimeSpan.TicksPerSecond)).ToString());
		
		for (int i=0; i<ShopController.CATEGORY_PROMOTION_COUNT; ++i) {
			EncryptedPlayerPrefs.SetFloat("pref_scripts_pt_" + i.ToString(), mPromotionTimer[i]);
		}

		// The language code is written only while ScriptTool.init is false.
		if(!ScriptTool.init) {
			EncryptedPlayerPrefs.SetInt("pref_language", ScriptTool.localization);
		}
		
		if(isForceSave) {
			PlayerPrefs.Save();

			m_lSaveCounter = 0;

			Debug.Log ("Sered Saved.");
		}
		else {
			m_lSaveCounter += 1;
			if(m_lSaveCounter >= 5) {
				PlayerPrefs.Save();

				m_lSaveCounter = 0;
			}
		}
	}
	
	/// <summary>
	/// With localization 0 the amount gets thousands separators. Otherwise it is split into
	/// billions, millions, thousands and a remainder, and each non-zero group goes through its
	/// localized numbering pattern: 3,000,045,007 gives a billions group of 3, no millions group, a
	/// thousands group of 45 and 007. The billions group isn't reduced further, so a trillion and
	/// more stays in it.
	/// </summary>
	public string GetMoneyFormat(ulong amount) {
		if(amount == 0) {
			return "0";
		}
		
		StringBuilder sb = new StringBuilder();
		if(ScriptTool.localization == 0) {
			sb.Append (string.Format ("{0:#,0}", amount));
		}
		else {
			if(amount >= 1000000000) {
				sb.Append (string.Format(GlobalText.GetNumbering()[0], amount / 1000000000));
			}
			if(amount >= 1000000) {
				if(amount % 1000000000 / 1000000 > 0) {
					sb.Append (string.Format(GlobalText.GetNumbering()[1], amount % 1000000000 / 1000000));
				}
			}
			if(amount >= 1000 && amount % 1000000 / 1000 > 0) {
				sb.Append (string.Format(GlobalText.GetNumbering()[2], amount % 1000000 / 1000));
			}
			if(amount % 1000 > 0) {
				// The last group is padded to 3 digits, so 1,005 ends in "005" and 7 gives "007".
				sb.Append (string.Format("{0:000}", amount % 1000));
			}
		}
		
		return sb.ToString ();
	}

	/// <summary>
	/// Abbreviates with b, m or k: two decimals above each unit and one decimal above a tenth of
	/// it, so 2,500,000 gives 2.50m and 400,000 gives 0.4m. Amounts of 100 or less print with two
	/// decimals, so 42 gives 42.00.
	/// </summary>
	public string GetMoney2Format(int amount) {
		if(amount == 0) {
			return "0";
		}
		
		StringBuilder sb = new StringBuilder();
		if(amount > 1000000000) {
			sb.Append (string.Format("{0:F2}b", amount / 1000000000.0f));
		}
		else if(amount > 1000000000 / 10) {
			sb.Append (string.Format("{0:F1}b", amount / 1000000000.0f));
		}
		else if(amount > 1000000) {
			sb.Append (string.Format("{0:F2}m", amount / 1000000.0f));
		}
		else if(amount > 1000000 / 10) {
			sb.Append (string.Format("{0:F1}m", amount / 1000000.0f));
		}
		else if(amount > 1000) {
			sb.Append (string.Format("{0:F2}k", amount / 1000.0f));
		}
		else if(amount > 1000 / 10) {
			sb.Append (string.Format("{0:F2}k", amount / 1000.0f));
		}
		else  {
			sb.Append (string.Format("{0:F2}", (float)amount));
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// Below 1,000 the amount is padded to three digits, so 7 gives 007. From 1,000 up,
	/// localization 0 passes whole thousands to a numbering pattern, and other localizations pass
	/// millions and the thousands remainder together.
	/// </summary>
	public string GetMoney3Format(ulong amount) {
		if(amount >= 1000) {
			if(ScriptTool.localization == 0) {
				return string.Format(GlobalText.GetNumbering()[2], amount / 1000);
			}
			return string.Format(GlobalText.GetNumbering()[1], amount / 1000000, amount / 1000 % 1000);
		}
		
		return string.Format("{0:000}", amount);
	}

	/// <summary>
	/// Pets and active speed skills add chests without limit. Otherwise chests are capped at
	/// storage capacity plus mExtraChests, and nothing is added once full: with a cap of 140, 120
	/// chests plus 50 becomes 140.
	/// </summary>
	public void GetGMoney(ulong amount, bool isPet) {
		
		if(isPet || mSaveData.m_fSkillTimer[SkillScript.SKILL_SPEED_X3] > 0.0f || mSaveData.m_fSkillTimer[SkillScript.SKILL_SPEED_X6] > 0.0f) {
			mSaveData.m_lChests += amount;
		}
		else {
			if(mSaveData.m_lChests >= GetStorageMax () + mExtraChests) {
				return;
			}
			
			mSaveData.m_lChests += amount;
			if(mSaveData.m_lChests >= GetStorageMax () + mExtraChests) {
				mSaveData.m_lChests = GetStorageMax () + mExtraChests;
			}
		}
	}
	
	public void SellChest(ulong chest) {
		mSaveData.m_lMoney += chest;
		if(mSaveData.m_lMoney > MaxMoney) {
			mSaveData.m_lMoney = MaxMoney;
		}
	}
	
	public void SellStone(int stone) {
		mSaveData.m_iStones += stone;
		if(mSaveData.m_iStones > MaxStone) {
			mSaveData.m_iStones = MaxStone;
		}
		
		// Stones clamp at MaxStone and the save is forced.
		SavePreferences ();
	}
	
	public void SellScroll(int scroll) {
		mSaveData.m_iScrolls += scroll;
		if(mSaveData.m_iScrolls > MaxScroll) {
			mSaveData.m_iScrolls = MaxScroll;
		}
		
		SavePreferences ();
		
		// The scroll achievement fires only when the count becomes exactly 1 here; SetAchievement
		// covers saves that already hold more.
		if(mSaveData.m_iScrolls == 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.gotScroll);
		}
	}
	
	/// <summary>
	/// Sums a gold value for each floor from 0 up to the current floor, then updates the rank.
	/// </summary>
	public void CalTotalTowerMoney() {
		
		m_lTotalTowerMoney = 0;
		
		for(int i = 0; i <= mSaveData.m_iTowerLevel; ++i) {
			
			// A floor's gold is its height step over 10, plus 1, truncated, times one million; a
			// step of 25 gives 3.5, truncated to 3, so 3,000,000.
			ulong gold = (ulong)((CalTowerHeight(i) - CalTowerHeight(i - 1)) / 10.0f + 1.0f) * 1000000;
			
			if (gold > 100) {
				gold -= gold % 100;
			}

			m_lTotalTowerMoney += gold;
			
		}

		// Rank isn't reset here, so after a descent it stays where it was, while a higher total
		// can move it toward 1.
		CheckTowerRank ();

	}

	/// <summary>
	/// Walks from one above the current rank toward rank 1 and keeps the best rank whose gold ≤ the
	/// total. A rank of 0 (none yet) walks every rank, and rank only ever moves toward 1 here.
	/// Achievements fire only when the rank changed.
	/// </summary>
	public void CheckTowerRank() {
		if (mPrefRank.GetRanking() == null) {
			return;
		}

		int top = m_iTowerRank;
		for (int i = m_iTowerRank == 0 ? mPrefRank.GetRanking().Length : m_iTowerRank - 1; i > 0; --i) {
			// The loop runs downward and overwrites on each match, so the smallest matching rank
			// wins. With rank gold of 1,000,000,000, 500,000,000 and 100,000,000 for ranks 1 to 3
			// and a total of 600,000,000, a walk from rank 0 sets 3, then 2, and ends at 2.
			if(mPrefRank.GetRanking()[i - 1].gold <= m_lTotalTowerMoney) {
				m_iTowerRank = i;
			}
		}

		// top holds the rank on entry, so an unchanged rank reports nothing.
		if (top != m_iTowerRank) {
			if(m_iTowerRank == 10) {
				mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank10);
			}
			else if(m_iTowerRank == 3) {
				mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank3);
			}
			else if(m_iTowerRank == 2) {
				mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank2);
			}
			else if(m_iTowerRank == 1) {
				mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank1);
			}
			else if(m_iTowerRank == 0) {
				mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rankReset);
			}
		}
	}
	
	/// <summary>
	/// Weapon income plus a random bonus from 0 to max(3, income / 13) inclusive, since the int
	/// Range excludes its upper bound. Rainbow-up multiplies by 2 plus the LILLIPUT pet level and
	/// takes precedence over rainbow, which multiplies by 1 plus the LECO pet level. Income 130
	/// gives a bonus of 0 to 10, and rainbow with LECO at level 2 triples the result.
	/// </summary>
	public ulong GetGMoneyPerSecond() {
		
		int CalGMoney = (int)GetWeaponGMoney (mSaveData.m_iWeaponLevel);
		int plusGoldToCharacter = Mathf.Max (3, CalGMoney / 13);
		
		int randGenerateGMoney = UnityEngine.Random.Range (0, plusGoldToCharacter + 1);
		
		CalGMoney += randGenerateGMoney;
		
		if(mSaveData.m_fSkillTimer[SkillScript.SKILL_RAINBOW_UP] > 0.0f) {
			CalGMoney *= 2 + mSaveData.m_iPetLevel[PetScript.WOLV_LILLIPUT];
		}
		else if(mSaveData.m_fSkillTimer[SkillScript.SKILL_RAINBOW] > 0.0f) {
			CalGMoney *= 1 + mSaveData.m_iPetLevel[PetScript.WOLV_LECO];
		}
		
		return (ulong)CalGMoney;
	}
	
	public ulong GetWeaponGMoney(int level) {
		// level × (level − 6) / 85 uses integer division before the float multiply, then × 10,
		// floored at 0. Level 20 gives 280 / 85 = 3, so 30, and levels 12 and below give 0.
		return (ulong)Mathf.Max(0.0f, level * (1 + level - 7) / 85 * 10.0f);
	}
	
	public ulong GetWeaponCost() {
		return GetWeaponCost(mSaveData.m_iWeaponLevel);
	}

	public ulong GetWeaponCost(int level) {
		// level^2.82 × 8 rounded, then cut to whole hundreds above 100; level 10 gives about
		// 5,286, cut to 5,200.
		ulong cost = (ulong)Mathf.RoundToInt (Mathf.Pow(level, 2.82f) * 8);

		if (cost > 100) {
			cost -= cost % 100;
		}

		return cost;
	}

	public string GetWeaponCostLabel(int level) {
		return GetMoney3Format(GetWeaponCost (level));
	}

	public bool BuyWeaponLevel(int level) {

		// level must equal the saved weapon level, so a request made for an older level returns
		// false without charging.
		if(mSaveData.m_iWeaponLevel != level) {
			return false;
		}

		ulong price = GetWeaponCost (level);
		if(mSaveData.m_lMoney < price) {
			return false;
		}

		mSaveData.m_lMoney -= price;
		mSaveData.m_iWeaponLevel ++;

		// The character sprite changes every PlayerController.MAX_SPRITE levels, starting when the
		// level becomes 1, and the sprite index counts the completed blocks.
		if ( ((mSaveData.m_iWeaponLevel - 1) % PlayerController.MAX_SPRITE) == 0 ) {
			mPrefPlayer.SetCharacterSprite((mSaveData.m_iWeaponLevel - 1) / PlayerController.MAX_SPRITE);
		}

		SavePreferences ();

		mPrefAchievement.ReportAchievement (AchievementController.LEADER_BOARD.typeA, mSaveData.m_iWeaponLevel);
		if (mSaveData.m_iWeaponLevel == 1) {
			mPrefAchievement.ReportAchievement (AchievementController.ACHIEVEMENT.weaponLevel1);
		}

		// Analytics log at new levels 1, 11, 21 and so on, tagged with the level before the
		// purchase.
		if ((mSaveData.m_iWeaponLevel - 1) % 10 == 0) {
			mPrefIGAW.LogCustomEvent("weaponLevelUp");
			mPrefIGAW.LogCustomParameter("weaponLevel" + level.ToString());
		}

		return true;

	}

	public bool IsReinforced() {

		if (UnityEngine.Random.Range (0.0f, 100.0f) <= mReinforceProbability) {
			return true;
		}
		else {
			return false;
		}

	}
	
	/// <summary>
	/// Total income per second is the sum over transports of level × height value; level 5 with a
	/// height value of 20 adds 100.
	/// </summary>
	public ulong GetTotalSellUnitPrice () {
		
		ulong totalSellUnitPrice = 0;
		
		for (int i=0; i<PropertyScript.TRANSPORTS_COUNT; ++i) {
			totalSellUnitPrice += GetIndivisualSellUnitPrice(i);
		}
		
		return totalSellUnitPrice;
	}

	public ulong GetIndivisualSellUnitPrice(int kind) {
		return GetIndivisualSellUnitPrice(kind, mSaveData.m_iTransportLevel[kind]);
	}
	
	public ulong GetIndivisualSellUnitPrice(int kind, int level) {
		
		return (ulong)(level * mHeightValues[kind]);
	}
	
	/// <summary>
	/// Adds 0.01 per transport at or above the radial DC level and 0.005 per transport that only
	/// reaches the upgrade level. The scan stops at the first transport at level 0, so a top-tier
	/// first, an upgrade-tier second and an empty third give 0.015 whatever follows.
	/// </summary>
	public float GetDurationEssenceParameter() {
		
		float fDurationDC = 0.0f;
		for(int i=0; i<PropertyScript.TRANSPORTS_COUNT; ++i) {
			
			if(mSaveData.m_iTransportLevel[i] >= PropertyScript.TRANSPORTS_RADIAL_DC_LEVEL) {
				
				// DC모드.
				fDurationDC += 0.01f;
			}
			else if(mSaveData.m_iTransportLevel[i] >= PropertyScript.TRANSPORTS_UPGRADE_DC_LEVEL) {
				
				// DC모드 전 단계.
				fDurationDC += 0.005f;
			}
			else if(mSaveData.m_iTransportLevel[i] == 0) {
				break;
			}
		}
		
		return fDurationDC;
	}

	public ulong GetIndivisualSellUnitCost (int kind) {
		// The single-argument form prices the next level.
		return GetIndivisualSellUnitCost(kind, mSaveData.m_iTransportLevel[kind] + 1);
	}

	public ulong GetIndivisualSellUnitCost (int kind, int level) {

		ulong price = GetIndivisualSellUnitPrice(kind, level);

		// With q as the level's income divided by 10 (integer), cost is q × (q + 1) rounded down
		// to hundreds; an income of 500 gives q = 50, then 2,550, so 2,500.
		ulong ret = (ulong)((long)(price / 10) * (2 + ((long)(price / 10) - 1) * 1)) / 100 * 100;

		if (ret > 100) {
			ret -= ret % 100;
		}

		return ret;
	}
	
	public string GetIndivisualSellUnitCostLabel (int kind) {
		
		return GetMoney3Format(GetIndivisualSellUnitCost (kind));
	}
	
	/// <summary>
	/// Refuses when beforeLevel doesn't match the saved level, money is short or the transport is
	/// at its cap; otherwise pays, levels up and recomputes the income rate before saving.
	/// </summary>
	public bool BuyItemSeller (int kind, int beforeLevel) {
		if(mSaveData.m_iTransportLevel[kind] != beforeLevel) {
			return false;
		}
		
		ulong cost = GetIndivisualSellUnitCost (kind);
		
		if (mSaveData.m_lMoney < cost) {
			return false;
		}
		
		if(mSaveData.m_iTransportLevel[kind] >= MaxTransportLevel) {
			return false;
		}
		
		mSaveData.m_lMoney -= cost;
		mSaveData.m_iTransportLevel[kind] ++;
			
		mSaveData.m_lSellPerSecond = GetTotalSellUnitPrice ();
		
		SavePreferences ();
		
		mPrefBattleUI.RefreshUI();
		
		if(kind == 0 && mSaveData.m_iTransportLevel[kind] == 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.transport1v1);
		}
		
		if(kind == PropertyScript.TRANSPORTS_RADIAL_DC) {
			if(mSaveData.m_iTransportLevel[kind] >= 30) {
				CheckTowerRankAchievement(3);
			}
		}
		
		mPrefIGAW.LogCustomEvent("transportLevelUp");
		mPrefIGAW.LogCustomParameter("transport" + kind.ToString() + "_" + beforeLevel.ToString());
		
		return true;
	}

	public ulong GetStorageMax() {
		return GetStorageMax(mSaveData.m_iStorageLevel);
	}

	/// <summary>
	/// Capacity = level × 100 − 60, and 0 below level 1. For example, level 1 gives 40.
	/// </summary>
	public ulong GetStorageMax(int level) {
		return (ulong)Mathf.Max(level * 100 - 60, 0);
	}
	
	public ulong GetStorageCost() {
		return GetStorageCost(mSaveData.m_iStorageLevel);
	}

	public ulong GetStorageCost(int level) {
		// 45 × level + 12 × level², cut to hundreds above 100: level 10 gives 1,650, so 1,600, and
		// level 1 gives 57 unchanged.
		ulong cost = (ulong)level * 45 + (ulong)level * (ulong)level * 12;

		if (cost > 100) {
			cost -= cost % 100;
		}

		return cost;
	}

	public string GetStorageCostLabel() {
		return GetMoney3Format(GetStorageCost ());
	}

	public bool BuyStorageLevel(int level) {
		
		if(mSaveData.m_iStorageLevel != level) {
			return false;
		}
		
		// Price uses the saved level, which the check above has made equal to level.
		ulong price = GetStorageCost ();
		if(mSaveData.m_lMoney < price) {
			return false;
		}
		
		if(mSaveData.m_iStorageLevel >= MaxStorageLevel) {
			return false;
		}
		
		mSaveData.m_lMoney -= price;
		mSaveData.m_iStorageLevel ++;
		
		SavePreferences ();
		
		if(mSaveData.m_iStorageLevel == 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.transportStorageUp1);
		}
		
		mPrefIGAW.LogCustomEvent("storageLevelUp");
		mPrefIGAW.LogCustomParameter("storageLevel" + level.ToString());
		
		return true;
	}

	/// <summary>
	/// A treasure's entry holds its current sale value, with 0 meaning not owned, so this reads the
	/// saved value rather than a list price.
	/// </summary>
	public ulong GetTreasureCost(int kind) {
		return mSaveData.m_ulTreasures[kind];
	}

	public ulong GetTreasureSilver(int kind) {
		return mPrefProperty.GetTreasureManual()[kind].silver;
	}
	
	public ulong GetTreasureGold(int kind) {
		return mPrefProperty.GetTreasureManual()[kind].gold;
	}
	
	/// <summary>
	/// Buying sets the value to the gold price; Update adds the treasure's silver each second and
	/// SellTreasure pays out the grown value. With gold 1,000 and silver 5, it sells for 1,300
	/// after 60 seconds.
	/// </summary>
	public bool BuyTreasure(int kind) {
		if(GetTreasureCost(kind) > 0) {
			return false;
		}
		
		ulong price = GetTreasureGold (kind);
		if(mSaveData.m_lMoney < price) {
			return false;
		}
		
		mSaveData.m_lMoney -= price;
		mSaveData.m_ulTreasures [kind] = price;
		
		SavePreferences ();
		
		int count = 0;
		for (int i=0; i<PropertyScript.TREASURE_COUNT; ++i) {
			if(mSaveData.m_ulTreasures[i] > 0) {
				++count;
			}
		}
		
		// Achievements fire only when the owned count lands exactly on 1, 3, 6 or 9.
		if(count == 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure1);
			CheckTowerRankAchievement(count);
		}
		else if(count == 3) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure3);
		}
		else if(count == 6) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure6);
		}
		else if(count == 9) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure9);
		}
		
		mPrefIGAW.LogCustomEvent("treasureBuy");
		mPrefIGAW.LogCustomParameter("treasure" + kind.ToString());
		
		return true;
	}

	public bool SellTreasure(int kind) {
		if(GetTreasureCost(kind) == 0) {
			return false;
		}

		mSaveData.m_lMoney += GetTreasureCost (kind);
		if(mSaveData.m_lMoney > MaxMoney) {
			mSaveData.m_lMoney = MaxMoney;
		}
		
		mSaveData.m_ulTreasures [kind] = 0;
		
		SavePreferences ();
		
		mPrefIGAW.LogCustomEvent("treasureSell");
		mPrefIGAW.LogCustomParameter("treasure" + kind.ToString());
		
		return true;
	}

	public int GetHeight() {
		return CalTowerHeight(mSaveData.m_iTowerLevel);
	}
	
	/// <summary>
	/// Height is level raised to STATUSES_TOWER_HEIGHT times the coefficient, truncated; negative
	/// levels give 0, so level − 1 is usable at floor 0.
	/// </summary>
	public int CalTowerHeight(int level) {
		if(level < 0) {
			return 0;
		}
		return (int)(Mathf.Pow(level, PropertyScript.STATUSES_TOWER_HEIGHT) * PropertyScript.STATUSES_TOWER_HEIGHT_COEFFICIENT);
	}

	/// <summary>
	/// Sets the height step up to the next floor and down from the current one, and turns each into
	/// a unit of step / 10 + 1 truncated, so a step of 45 gives 5. Below floor 1 all four are 0.
	/// </summary>
	public void UpdateHeightDifferent() {
		if(mSaveData.m_iTowerLevel < 1)
		{
			m_iHeightDiffUp = 0;
			m_iHeightDiffDown = 0;
			m_iTowerEnterUnit = 0;
			m_iTowerPrizeUnit = 0;
		}
		else {
			m_iHeightDiffUp = CalTowerHeight(mSaveData.m_iTowerLevel + 1) - CalTowerHeight(mSaveData.m_iTowerLevel);
			m_iHeightDiffDown = CalTowerHeight(mSaveData.m_iTowerLevel) - CalTowerHeight(mSaveData.m_iTowerLevel-1);
			m_iTowerEnterUnit = (int)(m_iHeightDiffUp / 10.0f + 1.0f);
			m_iTowerPrizeUnit = (int)(m_iHeightDiffDown / 10.0f + 1.0f);
		}
	}

	public ulong GetPredictedTowerEnterFee() {
		// Climb fee is the enter unit × 2,000,000; unit 5 gives 10,000,000.
		ulong ret = (ulong)m_iTowerEnterUnit * 2000000;
		if(ret > 100) {
			ret -= ret % 100;
		}
		
		return ret;
	}

	public ulong GetPredictedTowerCompletePrize() {
		// The descent prize uses the unit of the step below the current floor.
		ulong ret = (ulong)m_iTowerPrizeUnit * 2000000;
		if(ret > 100) {
			ret -= ret % 100;
		}
		
		return ret;
	}

	public ulong GetTowerHeightFee() {
		if(mSaveData.m_iTowerLevel < 1) {
			return 1;
		}

		ulong min, max;
		CalTowerHeightFee(out min, out max);
		// Below floor 1 the result is 1; otherwise it is a float Range between the bounds,
		// truncated.
		return (ulong)UnityEngine.Random.Range(min, max);
	}

	public ulong GetDescentFee() {
		if(mSaveData.m_iTowerLevel < 1) {
			return 1;
		}

		ulong min, max;
		CalDescentFee(out min, out max);
		return (ulong)UnityEngine.Random.Range(min, max);
	}

	public void CalTowerHeightFee(out ulong min, out ulong max) {
		if (mSaveData.m_iTowerLevel < 1) {
			min = 1;
			max = 1;
		}
		else {

			// Bounds are about 70% and 130% of prize unit × 20,000; unit 5 gives about 70,000 to
			// 130,000.
			ulong dcNumber = (ulong)(m_iTowerPrizeUnit * 10000 * 2);
			
			min = (ulong)(dcNumber * 0.7f);
			max = (ulong)(dcNumber * 1.3f);
		}
	}

	public void CalDescentFee(out ulong min, out ulong max) {
		if (mSaveData.m_iTowerLevel < 1) {
			min = 1;
			max = 1;
		}
		else {

			ulong dcNumber = (ulong)(m_iTowerPrizeUnit * 10000 * 2);

			min = (ulong)(dcNumber * 0.7f);
			max = (ulong)(dcNumber * 1.3f);
		}
	}

	public void CalEnterFee(out ulong min, out ulong max) {
		// Same bounds as the prize fee, but from the enter unit.
		ulong dcNumber = (ulong)(m_iTowerEnterUnit * 10000 * 2);

		min = (ulong)(dcNumber * 0.7f);
		max = (ulong)(dcNumber * 1.3f);
	}

	public void CalPrizeFee(out ulong min, out ulong max) {
		ulong dcNumber = (ulong)(m_iTowerPrizeUnit * 10000 * 2);
		
		min = (ulong)(dcNumber * 0.7f);
		max = (ulong)(dcNumber * 1.3f);
	}

	public float CalculateClimbProbability(int world) {
		if(world <= 0) {
			return PropertyScript.STATUSES_TOWER_CLIMB_PER_DEFAULT;
		}
		
		// offset + log10(world) / denominator, with a fixed default for world 0 or below.
		return (PropertyScript.STATUSES_TOWER_CLIMB_PER_OFFSET + Mathf.Log10(world) / PropertyScript.STATUSES_TOWER_CLIMB_PER_DENOMINATOR);
	}
	
	public float CalculateDescendProbability(int world) {
		if(world <= 0) {
			return PropertyScript.STATUSES_TOWER_DESCEND_PER_DEFAULT;
		}
		
		return (PropertyScript.STATUSES_TOWER_DESCEND_PER_OFFSET + Mathf.Log10(world) / PropertyScript.STATUSES_TOWER_DESCEND_PER_DENOMINATOR);
	}
	
	public TOWER_REWARDS GetBonusExpected() {
		if(mSaveData.m_iTowerLevel <= 0) {
			return TOWER_REWARDS.NONE;
		}
		
		// One roll from 0 to 1 picks the reward: below the climb probability gives a gem, below
		// climb plus descend gives a scroll, otherwise none. With 0.1 and 0.2, rolls of 0.05, 0.25
		// and 0.5 give gem, scroll and none.
		float probabilityGem = CalculateClimbProbability(mSaveData.m_iTowerLevel);
		float probabilityScroll = probabilityGem + CalculateDescendProbability(mSaveData.m_iTowerLevel);
		
		float randValue = UnityEngine.Random.Range(0.0f, 1.0f);
		if(randValue < probabilityGem) {
			return TOWER_REWARDS.GEM;
		}
		else if(randValue < probabilityScroll) {
			return TOWER_REWARDS.SCROLL;
		}
		
		return TOWER_REWARDS.NONE;
	}

	public void CheckTowerClimb() {
		// Pays the fee from the current step, then raises the floor; UpdateHeightDifferent must
		// follow the increment so the next fee and prize reflect the new floor before saving.
		ulong gold = GetPredictedTowerEnterFee ();
		if(mSaveData.m_lMoney < gold) {
			return;
		}
		if(mSaveData.m_iTowerLevel >= MaxTowerFloor) {
			return;
		}

		mSaveData.m_lMoney -= gold;
		mSaveData.m_iTowerLevel ++;
		
		UpdateHeightDifferent ();
		SavePreferences ();
		
		CalTotalTowerMoney ();
		
		if(mSaveData.m_iTowerLevel == 1) {

			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.towerCheck);
		}

		if (m_iTowerRank == 1) {
			CheckTowerRankAchievement();
		}

		mPrefAchievement.ReportAchievement (AchievementController.LEADER_BOARD.typeC, GetHeight ());
		
		mPrefIGAW.LogCustomEvent("enterTower");
		mPrefIGAW.LogCustomParameter("towerHeight" + GetHeight().ToString());
	}

	public void CheckTowerDescend() {

		if(mSaveData.m_iTowerLevel < 1) {
			return;
		}
		
		// Pays the prize for the current floor's step before lowering the floor, then recomputes
		// the steps and the tower gold.
		ulong gold = GetPredictedTowerCompletePrize();
		mSaveData.m_lMoney += gold;
		if(mSaveData.m_lMoney > MaxMoney) {
			mSaveData.m_lMoney = MaxMoney;
		}
		
		mSaveData.m_iTowerLevel --;
		
		UpdateHeightDifferent ();
		SavePreferences ();

		CalTotalTowerMoney ();
	}

	public void CheckTowerInitial() {
		// Spends STATUSES_TOWER_CLOCK_FEE stones to set the cooldown to its full length; nothing
		// changes if stones are short.
		int price = PropertyScript.STATUSES_TOWER_CLOCK_FEE;
		if(mSaveData.m_iStones < price)
			return;
		
		mSaveData.m_iStones -= price;
		mSaveData.m_fTowerCooltime = PropertyScript.STATUSES_TOWER_COOLTIME;
		
		SavePreferences();
	}
	
	public void CheckTowerReset() {
		// Sets the full cooldown without any charge.
		mSaveData.m_fTowerCooltime = PropertyScript.STATUSES_TOWER_COOLTIME;
		
		SavePreferences();
	}

	public bool IsPetActive(int kind) {
		
		// Kinds 0 and 3 count as active while a speed skill runs, kinds 1 and 2 while a rainbow
		// skill runs; other kinds are never active.
		if(kind == 0 || kind == 3) {
			if(mSaveData.m_fSkillTimer[SkillScript.SKILL_SPEED_X3] > 0 || 
			   mSaveData.m_fSkillTimer[SkillScript.SKILL_SPEED_X6] > 0) {
				return true;
			}
		}
		else if(kind == 1 || kind == 2) {
			if(mSaveData.m_fSkillTimer[SkillScript.SKILL_RAINBOW] > 0 || 
			   mSaveData.m_fSkillTimer[SkillScript.SKILL_RAINBOW_UP] > 0) {
				return true;
			}
		}
		
		return false;
	}

	public void CheckUseSkill(int kind) {
		// kind goes to IsPetActive and also serves as the skill index.
		if(IsPetActive(kind)) {
			return;
		}
		
		// Stones are tried first, then scrolls, each only when its price is positive and
		// affordable; with neither, the skill doesn't start.
		if(mPrefSkill.GetSkills()[kind].solderOnePrice > 0 && mSaveData.m_iStones >= mPrefSkill.GetSkills()[kind].solderOnePrice) {
			mSaveData.m_iStones -= mPrefSkill.GetSkills()[kind].solderOnePrice;
		}
		else if(mPrefSkill.GetSkills()[kind].solderZeroPrice > 0 && mSaveData.m_iScrolls >= mPrefSkill.GetSkills()[kind].solderZeroPrice) {
			mSaveData.m_iScrolls -= mPrefSkill.GetSkills()[kind].solderZeroPrice;
		}
		else {
			return;
		}
		
		// Starting sets the timer to the full skill duration, which TimerSkill counts down each
		// tick.
		mSaveData.m_fSkillTimer[kind] = PropertyScript.STATUSES_SKILL_COOLTIME;
		
		m_bSkillChanged = true;
		
		mPrefSound.PlayLoop(SoundController.SOUND.effect_guardian);
		
		
		SavePreferences();
		mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.useSkill);
		mPrefAchievement.ReportIncremental(AchievementController.ACHIEVEMENT.skill50);
		mPrefAchievement.ReportIncremental(AchievementController.ACHIEVEMENT.skill100);
		mPrefAchievement.ReportIncremental(AchievementController.ACHIEVEMENT.skill200);
		
		mPrefIGAW.LogCustomEvent("useSkill");
		mPrefIGAW.LogCustomParameter("skill" + kind.ToString());
	}
	
	private void TimerSkill(float timer) {
		
		bool bTimerFinished = false;
		
		m_bSkillChanged = false;
		for(int i=0; i<SkillScript.SKILL_MAX; ++i) {
			// While the player transports alone, only the attack and throb timers tick and the
			// others are held.
			if(mPrefPlayer.m_bTransportAlone) {
				if(i != SkillScript.SKILL_ATTACK && i != SkillScript.SKILL_THROB ) {
					continue;
				}
			}
			
			if(mSaveData.m_fSkillTimer[i] > 0.0f) {
				mSaveData.m_fSkillTimer[i] -= timer;

				if(mSaveData.m_fSkillTimer[i] <= 0.0f) {
					mSaveData.m_fSkillTimer[i] = 0.0f;
					m_bSkillChanged = true;
					bTimerFinished = true;
				}
			}
		}

		// The looping sound stops only if a timer finished this tick and no timer is still
		// running.
		if(bTimerFinished) {
			for (int i = 0; i < SkillScript.SKILL_MAX; ++i) {
				if (mSaveData.m_fSkillTimer [i] > 0.0f) {
					bTimerFinished = false;
					break;
				}
			}
			
			if(bTimerFinished) {
				mPrefSound.StopLoop(SoundController.SOUND.effect_guardian);
			}
		}
		
	}

	public void CheckPetLevel(int kind) {
		
		if(mSaveData.m_iPetLevel[kind] >= MaxPetLevel) {
			return;
		}
		
		// The first level is free for kind 0 after day 2, for LILLIPUT after day 7 and for LECO
		// after day 14.
		bool isFree = (kind == 0 && mSaveData.m_iPetLevel[kind] == 0 && mSaveData.m_iDay > 2)
			|| (kind == PetScript.WOLV_LILLIPUT && mSaveData.m_iPetLevel[kind] == 0 && mSaveData.m_iDay > 7)
			|| (kind == PetScript.WOLV_LECO && mSaveData.m_iPetLevel[kind] == 0 && mSaveData.m_iDay > 14);
		
		if(!isFree) {
			int price = mPrefPetData.GetInjury()[kind].price;
			// Otherwise cost is the base price plus 3 stones per current level, so price 10 at
			// level 4 costs 22; a base price of 0 blocks the upgrade.
			int cost = price + mSaveData.m_iPetLevel[kind] * 3;
			if(price > 0 && mSaveData.m_iStones >= cost) {
				mSaveData.m_iStones -= cost;
			}
			else {
				return;
			}
		}
		
		mSaveData.m_iPetLevel[kind] ++;
		
		if(mSaveData.m_iPetLevel[kind] > MaxPetLevel) {
			mSaveData.m_iPetLevel[kind] = MaxPetLevel;
		}
		
		if(mSaveData.m_iPetLevel[kind] == 10) {
			mPrefSound.PlayOnce(SoundController.SOUND.effect_boss_dead);
		}
		
		SavePreferences();
		mPrefPet.ShowPet ();

		mPrefIGAW.LogCustomEvent("petUpgrade");
		mPrefIGAW.LogCustomParameter("petType" + kind.ToString());
	}

	/// <summary>
	/// Moves durationTime seconds of income from chests to money at once, with the same full, empty
	/// and partial cases as the tick in Update, and returns the amount moved; a rate of 40 over 30
	/// seconds moves up to 1,200.
	/// </summary>
	public ulong CheatChests(float durationTime) {

		ulong ret = 0;

		ulong price = (ulong)(mSaveData.m_lSellPerSecond * durationTime);
		if(price > 0) {
			if(mSaveData.m_lChests >= price) {
				mSaveData.m_lChests -= price;
				mSaveData.m_lMoney += price;
				if(mSaveData.m_lMoney > MaxMoney) {
					mSaveData.m_lMoney = MaxMoney;
				}
				
				ret = price;
			}
			else if(mSaveData.m_lChests == 0)
			{
				ret = 0;
			}
			else {
				mSaveData.m_lMoney += mSaveData.m_lChests;
				if(mSaveData.m_lMoney > MaxMoney) {
					mSaveData.m_lMoney = MaxMoney;
				}
				
				ret = mSaveData.m_lChests;
				mSaveData.m_lChests = 0;
			}
		}
		
		
		return ret;
	}

	private void CheckTowerRankAchievement(int level = -1) {
		
		// An explicit level proceeds only while no rank is held; the default −1 counts owned
		// treasures plus one instead.
		if(level != -1 && m_iTowerRank != 0) {
			return;
		}

		if (level == -1) {
			level = 1;
			for(int i=0; i<PropertyScript.TREASURE_COUNT; ++i) {
				if(mSaveData.m_ulTreasures[i] > 0) {
					level ++;
				}		
			}
		}
		
		if(mSaveData.m_iTransportLevel [PropertyScript.TRANSPORTS_RADIAL_DC] > PropertyScript.TRANSPORTS_RADIAL_DC_LEVEL && level == 20000) {
			if(m_iTowerRank == 0) {
				mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank0);
			}
		}
	}

	public void SetTotalMoneyIncremental() {
		// Net worth is money plus the treasure and tower totals, reported in units of ten million;
		// 253,000,000 reports 25, and anything under one unit reports nothing.
		ulong total = mSaveData.m_lMoney + m_lTotalTreasureMoney + m_lTotalTowerMoney;
		
		if (total < 10000000) {
			return;
		}
		
		mPrefAchievement.ReportAchievement (AchievementController.LEADER_BOARD.typeB, (long)(total / 10000000));
	}
	
	public void SetAchievement() {

		// Re-reports achievements from the current state. treasure1 needs exactly one treasure
		// while higher tiers use at-least, and rank 2 reports both rank3 and rank2.
		if (mSaveData.m_iWeaponLevel >= 50) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.weaponLevelMax);
		}

		if (mSaveData.m_iStorageLevel >= 20) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.storageMax);
		}

		if (mSaveData.m_iTransportLevel [PropertyScript.TRANSPORTS_RADIAL_DC] >= PropertyScript.TRANSPORTS_RADIAL_DC_LEVEL) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.transportUniqueMax1);
		}

		int count = 0;
		for (int i=0; i<PropertyScript.TREASURE_COUNT; ++i) {
			if(mSaveData.m_ulTreasures[i] > 0) {
				++count;
			}		
		}
		
		if(count == 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure1);
		}
		if(count >= 3) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure3);
		}
		if(count >= 6) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure6);
		}
		if(count >= 9) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.treasure9);
		}

		if(mSaveData.m_iTowerLevel >= 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.towerCheck);
		}

		if(m_iTowerRank == 0) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank0);
		}

		if(m_iTowerRank > 0 && m_iTowerRank <= 3) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank3);
		}
		
		if(m_iTowerRank > 0 && m_iTowerRank <= 2) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank2);
		}
		
		if(m_iTowerRank > 0 && m_iTowerRank <= 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rank1);
		}
		
		if(m_iTowerRank <= 0) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rankReset);
		}


		if(mSaveData.m_iScrolls >= 1) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.gotScroll);
		}

		if(mSaveData.m_iDay >= 7) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.days7);
		}

		if(mSaveData.m_iDay >= 30) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.days30);
		}

		if(mSaveData.m_iDay >= 100) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.days100);
		}

		ulong total = mSaveData.m_lMoney + m_lTotalTreasureMoney + m_lTotalTowerMoney;
		if(total >= 10000000ul) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rich10m);
		}
		if(total >= 100000000ul) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rich100m);
		}
		if(total >= 1000000000ul) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rich1b);
		}
		if(total >= 10000000000ul) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rich10b);
		}

		if(total >= 10000000000000ul) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.rich10000b);
		}
		if(total >= 100000000000000ul) {
			mPrefAchievement.ReportAchievement(AchievementController.ACHIEVEMENT.richMax);
		}

		CheckTowerRankAchievement (count);
	}

}
