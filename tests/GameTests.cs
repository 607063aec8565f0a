/*
 * xUnit tests that call BalanceController methods on a loaded scene and check the save data,
 * component fields and log lines that follow. m_balance, m_save, m_log, Seconds, Run, Find and
 * AssertLogged are inherited through SceneTest. Expected numbers follow from the tables in
 * PropertyScript, SkillScript and PetScript and from GameScene's mHeightValues, so changing a
 * table value changes what these tests expect. Tests that draw random values check only a range.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// One test for each thing that the game does.
/// </summary>
public class GameTests : SceneTest {

	[Fact]
	public void StartResetsANewPlayerReadsTheClockAndReportsAchievements() {
		Assert.Equal(1, m_save.m_iWeaponLevel);
		Assert.Equal(1000000ul, m_balance.m_lTotalTowerMoney);
		AssertLogged("ReportAchievement / rank0");

		m_balance.SavePreferences();
		// Read through EncryptedPlayerPrefs, so the saved check must match too; the tick must lie
		// within two seconds before now, so the clock read at start must agree with this machine's
		// UTC time.
		long tick = long.Parse(EncryptedPlayerPrefs.GetString("pref_boot_tick"));
		Assert.InRange(DateTime.UtcNow.Ticks - tick, 0L, 2 * TimeSpan.TicksPerSecond);
	}

	[Fact]
	public void UpdateSellsChestsGrowsTreasuresAndCountsDown() {
		// Two chests a second under speed x6 sell 12 in one second: chests fall from 100 to 88 and
		// money rises by 12, so only the larger multiplier applies, not both.
		m_save.m_lChests = 100;
		m_save.m_lSellPerSecond = 2;
		m_save.m_fSkillTimer[SkillScript.SKILL_SPEED_X3] = 5.0f;
		m_save.m_fSkillTimer[SkillScript.SKILL_SPEED_X6] = 5.0f;
		m_save.m_ulTreasures[0] = 1000;
		m_save.m_fTowerCooltime = 10.0f;
		m_balance.mPromotionTimer[0] = 10.0f;

		Seconds(1);

		// x6 before x3.
		Assert.Equal(88ul, m_save.m_lChests);
		Assert.Equal(12ul, m_save.m_lMoney);
		Assert.Equal(1001ul, m_save.m_ulTreasures[0]);
		Assert.Equal(9.0f, m_save.m_fTowerCooltime);
		Assert.Equal(4.0f, m_save.m_fSkillTimer[SkillScript.SKILL_SPEED_X6]);
		Assert.Equal(9.0f, m_balance.mPromotionTimer[0]);
		Assert.Equal("+12", Find<BattleUIController>("CameraBattle").m_strChestMoney);
	}

	[Fact]
	public void ResumingCreditsTheSecondsSinceThePause() {
		// The clock base is put 60 seconds back before the pause, so resuming credits about 60
		// seconds: cooltime 100 falls to about 40, and the promotion timer by the same amount. The
		// timers are set after pausing, so the credit applies to the values found at resume.
		m_balance.UpdateCenterOfNIST(DateTime.UtcNow.AddSeconds(-60).Ticks);
		GameScene.Send("OnApplicationPause", true);
		m_save.m_fTowerCooltime = 100.0f;
		m_balance.mPromotionTimer[0] = 100.0f;

		GameScene.Send("OnApplicationPause", false);

		Assert.InRange(m_save.m_fTowerCooltime, 39.0f, 41.0f);
		Assert.Equal(m_save.m_fTowerCooltime, m_balance.mPromotionTimer[0]);
	}

	[Fact]
	public void ASaveIsWhatTheNextRunLoads() {
		m_save.m_lMoney = 12345;
		m_save.m_iTransportLevel[1] = 3;
		m_balance.RefreshSaveData();
		// Transport 1 sells 10 a second per level in GameScene's mHeightValues, so level 3 gives
		// 30.
		Assert.Equal(30ul, m_save.m_lSellPerSecond);

		// Assigning the path to itself drops the prefs held in memory, so after Run the values
		// come from the file.
		PlayerPrefs.path = PlayerPrefs.path;
		Run();
		Assert.Equal(12345ul, m_save.m_lMoney);
		Assert.Equal(3, m_save.m_iTransportLevel[1]);
		Assert.NotEqual(0L, m_save.m_lLastSaveTick);

		m_balance.ResetSaveData();
		Assert.Equal(0ul, m_save.m_lMoney);
		Assert.Equal(0, m_save.m_iTransportLevel[1]);
	}

	[Fact]
	public void MoneyTextInEachLanguage() {
		// English groups digits; GetMoney3Format keeps only the largest unit, so 5200 gives 5K.
		Assert.Equal("1,234,567", m_balance.GetMoneyFormat(1234567));
		Assert.Equal("2.50m", m_balance.GetMoney2Format(2500000));
		Assert.Equal("5K", m_balance.GetMoney3Format(5200));

		// localization is a static field, so Korean stays set for whatever runs later in the same
		// process until something sets it again.
		ScriptTool.SetLocalization(LANGUAGES.Korean);
		// GlobalText's Korean units split 1,234,567,890 into 1 billion, 234 million, 567 thousand
		// and 890.
		Assert.Equal("1십억234백만567천890", m_balance.GetMoneyFormat(1234567890));
		Assert.Equal("2백만", m_balance.GetMoney3Format(2500000));
		Assert.Equal("007", m_balance.GetMoney3Format(7));
	}

	[Fact]
	public void ChestsComeInAndAreSold() {
		// Weapon level 20 gives 30, plus up to 3.
		m_save.m_iWeaponLevel = 20;
		Assert.InRange(m_balance.GetGMoneyPerSecond(), 30ul, 33ul);

		// Incoming chests stop at the storage maximum, 40 at storage level 1, so 100 leaves 40.
		m_balance.GetGMoney(100, false);
		Assert.Equal(40ul, m_save.m_lChests);

		m_save.m_lSellPerSecond = 15;
		Assert.Equal(30ul, m_balance.CheatChests(2.0f));
		m_balance.SellChest(5);
		Assert.Equal(35ul, m_save.m_lMoney);

		m_balance.SellStone(3);
		m_balance.SellScroll(1);
		Assert.Equal(3, m_save.m_iStones);
		AssertLogged("ReportAchievement / gotScroll");
	}

	[Fact]
	public void BuyingAWeaponLevel() {
		m_save.m_iWeaponLevel = 10;
		m_save.m_lMoney = 5200;
		Assert.Equal("5K", m_balance.GetWeaponCostLabel(10));

		Assert.True(m_balance.BuyWeaponLevel(10));

		Assert.Equal(11, m_save.m_iWeaponLevel);
		Assert.Equal(0ul, m_save.m_lMoney);
		// Level 11 over MAX_SPRITE of 10 gives sprite 1.
		Assert.Equal(1, Find<PlayerController>("PLAYER").m_iSprite);
		AssertLogged("ReportAchievement / typeA / 11");
		AssertLogged("LogCustomEvent / weaponLevelUp");

		int reinforced = 0;
		for(int i=0; i<4000; ++i) {
			reinforced += m_balance.IsReinforced() ? 1 : 0;
		}
		// Between 10 and 150 of 4000 draws must come out reinforced, a rate of 0.25% to 3.75%.
		Assert.InRange(reinforced, 10, 150);
	}

	[Fact]
	public void BuyingATransportLevel() {
		// Transport 0's first level costs nothing and adds its 2 chests a second.
		Assert.Equal(0ul, m_balance.GetIndivisualSellUnitCost(0));
		Assert.True(m_balance.BuyItemSeller(0, 0));
		Assert.Equal(2ul, m_save.m_lSellPerSecond);
		AssertLogged("ReportAchievement / transport1v1");

		// Level 5 of transport 4 sells 450: 45 × 46, floored to a hundred.
		m_save.m_iTransportLevel[4] = 4;
		Assert.Equal(2000ul, m_balance.GetIndivisualSellUnitCost(4));
		Assert.Equal("2K", m_balance.GetIndivisualSellUnitCostLabel(4));
		// Transport 0 at level 1 sells 2 and transport 4 at level 4 sells 4 × 90 = 360, 362 in
		// all.
		Assert.Equal(362ul, m_balance.GetTotalSellUnitPrice());

		m_save.m_iTransportLevel = new int[] { 40, 20, 0, 50, 50 };
		Assert.Equal(0.015, m_balance.GetDurationEssenceParameter(), 5);
	}

	[Fact]
	public void BuyingAStorageLevel() {
		// Storage holds 40 at level 1 and 140 after buying level 2; the cost of 57 is shown as
		// 057.
		Assert.Equal(40ul, m_balance.GetStorageMax());
		Assert.Equal(0ul, m_balance.GetStorageMax(0));
		Assert.Equal("057", m_balance.GetStorageCostLabel());
		m_save.m_lMoney = 57;

		Assert.True(m_balance.BuyStorageLevel(1));

		Assert.Equal(140ul, m_balance.GetStorageMax());
		Assert.Equal(0ul, m_save.m_lMoney);
		AssertLogged("LogCustomEvent / storageLevelUp");
	}

	[Fact]
	public void TreasuresAreBoughtGrowAndAreSold() {
		m_save.m_lMoney = 1500;
		// Buying spends 1000 of 1500; a treasure can't be bought twice, and treasure 1's 5000 is
		// more than the 500 left.
		Assert.True(m_balance.BuyTreasure(0));
		Assert.False(m_balance.BuyTreasure(0));
		Assert.False(m_balance.BuyTreasure(1));
		AssertLogged("ReportAchievement / treasure1");

		Seconds(2);
		Assert.Equal(1002ul, m_balance.GetTreasureCost(0));

		Assert.True(m_balance.SellTreasure(0));
		Assert.False(m_balance.SellTreasure(0));
		Assert.Equal(1502ul, m_save.m_lMoney);
	}

	[Fact]
	public void TheTowerIsClimbedAndDescended() {
		// Floor 0 has no enter fee.
		m_balance.CheckTowerClimb();
		Assert.Equal(1, m_save.m_iTowerLevel);
		Assert.Equal(10, m_balance.GetHeight());
		Assert.Equal(3000000ul, m_balance.m_lTotalTowerMoney);
		AssertLogged("ReportAchievement / towerCheck");
		AssertLogged("ReportAchievement / typeC / 10");

		// Heights 10 and 28 give units of 2 either way.
		Assert.Equal(4000000ul, m_balance.GetPredictedTowerEnterFee());
		m_balance.CheckTowerClimb();
		Assert.Equal(1, m_save.m_iTowerLevel);
		m_balance.CheckTowerDescend();
		Assert.Equal(0, m_save.m_iTowerLevel);
		Assert.Equal(4000000ul, m_save.m_lMoney);

		Assert.Equal(0, m_balance.m_iTowerRank);
		m_balance.m_lTotalTowerMoney = 50000000;
		m_balance.CheckTowerRank();
		Assert.Equal(10, m_balance.m_iTowerRank);
		AssertLogged("ReportAchievement / rank10");
	}

	[Fact]
	public void TheTowerClockFeesAndBonus() {
		m_save.m_iStones = 10;
		// The 10 stones are exactly STATUSES_TOWER_CLOCK_FEE, and paying it starts the full
		// 3600-second cooldown.
		m_balance.CheckTowerInitial();
		Assert.Equal(0, m_save.m_iStones);
		Assert.Equal(PropertyScript.STATUSES_TOWER_COOLTIME, m_save.m_fTowerCooltime);
		m_save.m_fTowerCooltime = 5.0f;
		m_balance.CheckTowerInitial();
		Assert.Equal(5.0f, m_save.m_fTowerCooltime);
		m_balance.CheckTowerReset();
		Assert.Equal(PropertyScript.STATUSES_TOWER_COOLTIME, m_save.m_fTowerCooltime);

		Assert.Equal(1ul, m_balance.GetTowerHeightFee());
		Assert.Equal(BalanceController.TOWER_REWARDS.NONE, m_balance.GetBonusExpected());

		// Heights 10, 28 and 51: a unit of 3 to enter floor 3 and of 2 for the prize of floor 2.
		m_save.m_iTowerLevel = 2;
		m_balance.UpdateHeightDifferent();
		ulong min, max;
		m_balance.CalEnterFee(out min, out max);
		// Each range is its unit times 14,000 to 26,000: 3 gives 42,000 to 78,000, and 2 gives
		// 28,000 to 52,000.
		Assert.Equal(new ulong[] { 42000, 78000 }, new ulong[] { min, max });
		m_balance.CalPrizeFee(out min, out max);
		Assert.Equal(new ulong[] { 28000, 52000 }, new ulong[] { min, max });
		m_balance.CalDescentFee(out min, out max);
		Assert.Equal(new ulong[] { 28000, 52000 }, new ulong[] { min, max });
		Assert.InRange(m_balance.GetDescentFee(), 28000ul, 52000ul);

		Assert.Equal(0.1, m_balance.CalculateClimbProbability(0), 5);
		Assert.Equal(0.15, m_balance.CalculateClimbProbability(100), 5);
		Assert.Equal(0.3, m_balance.CalculateDescendProbability(100), 5);
		HashSet<BalanceController.TOWER_REWARDS> rewards = new HashSet<BalanceController.TOWER_REWARDS>();
		for(int i=0; i<500; ++i) {
			rewards.Add(m_balance.GetBonusExpected());
		}
		Assert.Equal(3, rewards.Count);
	}

	[Fact]
	public void ASkillIsPaidInStonesThenScrollsAndNeverStacks() {
		m_save.m_iStones = 5;
		m_save.m_iScrolls = 1;

		m_balance.CheckUseSkill(SkillScript.SKILL_SPEED_X3);
		Assert.Equal(0, m_save.m_iStones);
		Assert.Equal(PropertyScript.STATUSES_SKILL_COOLTIME, m_save.m_fSkillTimer[SkillScript.SKILL_SPEED_X3]);
		Assert.True(Find<SoundController>("AudioController").m_bLooping);
		AssertLogged("ReportAchievement / useSkill");
		Assert.True(m_balance.IsPetActive(SkillScript.SKILL_SPEED_X6));

		m_balance.CheckUseSkill(SkillScript.SKILL_SPEED_X3);
		Assert.Equal(1, m_save.m_iScrolls);

		// With no stones left, rainbow falls back to its price of 1 scroll.
		m_balance.CheckUseSkill(SkillScript.SKILL_RAINBOW);
		Assert.Equal(0, m_save.m_iScrolls);
		Assert.Equal(PropertyScript.STATUSES_SKILL_COOLTIME, m_save.m_fSkillTimer[SkillScript.SKILL_RAINBOW]);
	}

	[Fact]
	public void PetLevelsAreFreeAfterDaysOrCostStones() {
		m_save.m_iDay = 3;
		m_balance.CheckPetLevel(0);
		Assert.Equal(1, m_save.m_iPetLevel[0]);
		Assert.True(Find<PetController>("PET").m_bShown[0]);
		Assert.False(Find<PetController>("PET").m_bShown[3]);

		// Pet 3 is not free on day 3 and there are no stones, so it stays at level 0.
		m_balance.CheckPetLevel(3);
		Assert.Equal(0, m_save.m_iPetLevel[3]);

		// 30 stones, and 3 more for each of 9 levels.
		m_save.m_iStones = 57;
		m_save.m_iPetLevel[3] = 9;
		m_balance.CheckPetLevel(3);
		Assert.Equal(10, m_save.m_iPetLevel[3]);
		Assert.Equal(0, m_save.m_iStones);
		AssertLogged("PlayOnce / effect_boss_dead");
	}

	[Fact]
	public void AchievementsAndTheMoneyLeaderboard() {
		m_save.m_iDay = 30;
		m_save.m_lMoney = 35000000;

		m_balance.SetAchievement();
		AssertLogged("ReportAchievement / days30");
		AssertLogged("ReportAchievement / rich10m");
		// Only thresholds that are reached are reported: day 30 gives days30 but not days100.
		Assert.DoesNotContain("days100", m_log.ToString());

		// With the tower's 1,000,000: 36,000,000 in units of 10,000,000.
		m_balance.SetTotalMoneyIncremental();
		AssertLogged("ReportAchievement / typeB / 3");
	}
}
