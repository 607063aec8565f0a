/*
 * Checks the rules of BalanceController on a fresh scene that the SceneTest constructor loads
 * before each test. Each test writes save fields through m_save, drives frames with Seconds or
 * engine messages through GameScene.Send, then asserts on the save data, the controller's own
 * fields or the sound state.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>
/// The rules and branches that the game's features rest on.
/// </summary>
public class RuleTests : SceneTest {

	[Fact]
	public void PurchasesAreRefusedForAStaleLevelTooLittleMoneyOrTheCap() {
		// Seven money is too little for every purchase below, whichever level is passed.
		m_save.m_lMoney = 7;
		Assert.False(m_balance.BuyWeaponLevel(2));
		Assert.False(m_balance.BuyWeaponLevel(1));
		Assert.False(m_balance.BuyItemSeller(0, 1));
		Assert.False(m_balance.BuyStorageLevel(2));
		Assert.False(m_balance.BuyStorageLevel(1));

		m_save.m_iStorageLevel = BalanceController.MaxStorageLevel;
		m_save.m_lMoney = BalanceController.MaxMoney;
		// At the storage cap the purchase is refused even with maximum money, and the next assert
		// shows nothing was deducted.
		Assert.False(m_balance.BuyStorageLevel(BalanceController.MaxStorageLevel));
		Assert.Equal(BalanceController.MaxMoney, m_save.m_lMoney);
	}

	[Fact]
	public void StorageCapsChestsUnlessAPetDeliversOrASpeedSkillRuns() {
		// A fresh save stores at most 40 chests, so the second delivery of 30 adds only 10.
		m_balance.GetGMoney(30, false);
		m_balance.GetGMoney(30, false);
		Assert.Equal(40ul, m_save.m_lChests);

		// A pet delivery goes past the cap to 70, but the ordinary delivery after it adds nothing
		// while chests stay over the cap.
		m_balance.GetGMoney(30, true);
		Assert.Equal(70ul, m_save.m_lChests);
		m_balance.GetGMoney(30, false);
		Assert.Equal(70ul, m_save.m_lChests);

		// Any time left on the speed skill lets a full 30 through, from 70 to 100.
		m_save.m_fSkillTimer[SkillScript.SKILL_SPEED_X6] = 1.0f;
		m_balance.GetGMoney(30, false);
		Assert.Equal(100ul, m_save.m_lChests);
	}

	[Fact]
	public void RainbowSkillsMultiplyByTheirPetsLevels() {
		m_save.m_iWeaponLevel = 20;
		m_save.m_iPetLevel[PetScript.WOLV_LECO] = 2;
		m_save.m_iPetLevel[PetScript.WOLV_LILLIPUT] = 2;

		m_save.m_fSkillTimer[SkillScript.SKILL_RAINBOW] = 1.0f;
		// Only ranges are asserted, and adding RAINBOW_UP raises the rate from about 90 to about
		// 120.
		Assert.InRange(m_balance.GetGMoneyPerSecond(), 90ul, 99ul);

		m_save.m_fSkillTimer[SkillScript.SKILL_RAINBOW_UP] = 1.0f;
		Assert.InRange(m_balance.GetGMoneyPerSecond(), 120ul, 132ul);
	}

	[Fact]
	public void SellingStopsAtTheChestsLeftAndMoneyAtItsCap() {
		m_save.m_lSellPerSecond = 12;
		m_save.m_lChests = 5;
		// Selling 12 per second with 5 chests sells 5, and the recorded rate is the 5 actually
		// sold.
		Seconds(1);
		Assert.Equal(0ul, m_save.m_lChests);
		Assert.Equal(5ul, m_save.m_lMoney);
		Assert.Equal(5ul, m_balance.m_lLastSellPerSecond);

		m_save.m_lChests = 3;
		// The 3 chests are returned on the first call and none are left for the second.
		Assert.Equal(3ul, m_balance.CheatChests(10.0f));
		Assert.Equal(0ul, m_balance.CheatChests(10.0f));

		m_balance.SellChest(BalanceController.MaxMoney);
		Assert.Equal(BalanceController.MaxMoney, m_save.m_lMoney);
	}

	[Fact]
	public void SkillTimersStopTheLoopOnlyWhenAllReachZero() {
		SoundController sound = Find<SoundController>("AudioController");
		PlayerController player = Find<PlayerController>("PLAYER");
		m_save.m_iStones = 3;
		m_balance.CheckUseSkill(SkillScript.SKILL_ATTACK);
		Assert.True(sound.m_bLooping);
		m_save.m_fSkillTimer[SkillScript.SKILL_ATTACK] = 1.0f;
		m_save.m_fSkillTimer[SkillScript.SKILL_SPEED_X3] = 2.0f;

		// While the transport runs alone, only ATTACK and THROB count down.
		player.m_bTransportAlone = true;
		// ATTACK falls from 1 to 0, but SPEED_X3 still holds 2, so the loop keeps playing.
		Seconds(1);
		Assert.Equal(0.0f, m_save.m_fSkillTimer[SkillScript.SKILL_ATTACK]);
		Assert.Equal(2.0f, m_save.m_fSkillTimer[SkillScript.SKILL_SPEED_X3]);
		Assert.True(sound.m_bLooping);

		player.m_bTransportAlone = false;
		// Two more seconds bring the last timer to zero, and only then does the loop stop.
		Seconds(2);
		Assert.False(sound.m_bLooping);
	}

	[Fact]
	public void OfflineTimeNeedsBothTicksMovingForwardAndIsClamped() {
		long tick = DateTime.UtcNow.Ticks;
		m_balance.UpdateCenterOfNIST(tick);
		GameScene.Send("OnApplicationPause", true);
		Application.internetReachability = NetworkReachability.NotReachable;
		m_save.m_fTowerCooltime = 99999.0f;
		m_balance.mPromotionTimer[0] = 10.0f;

		// The clock went back: nothing.
		GameScene.Send("OnApplicationPause", false);
		// A tick 10 seconds before the held one credits nothing.
		m_balance.UpdateCenterOfNIST(tick - 10 * TimeSpan.TicksPerSecond);
		Assert.Equal(10.0f, m_balance.mPromotionTimer[0]);

		// 2.5 seconds count as 2, and a cooldown out of range is clamped.
		m_balance.UpdateCenterOfNIST(tick);
		GameScene.Send("OnApplicationPause", false);
		// 25,000,000 ticks are 2.5 seconds, credited as 2 whole seconds, so the timer goes from 10
		// to 8.
		m_balance.UpdateCenterOfNIST(tick + 25000000);
		Assert.Equal(8.0f, m_balance.mPromotionTimer[0]);
		Assert.Equal(PropertyScript.STATUSES_TOWER_COOLTIME, m_save.m_fTowerCooltime);

		// Connection lost with no tick held: no starting point, nothing credited.
		GameScene.Send("OnApplicationPause", false);
		// Losing the connection drops the held tick, so even 100 seconds later nothing is
		// credited.
		m_balance.OnInternetConnected(false);
		m_balance.UpdateCenterOfNIST(tick + 100 * TimeSpan.TicksPerSecond);
		Assert.Equal(8.0f, m_balance.mPromotionTimer[0]);
	}

	[Fact]
	public void ReconnectingCreditsTheOfflineTime() {
		// The held tick is 60 seconds old, and a zero deltaTime keeps the Update frame from
		// counting any time itself.
		m_balance.UpdateCenterOfNIST(DateTime.UtcNow.AddSeconds(-60).Ticks);
		Application.internetReachability = NetworkReachability.NotReachable;
		Time.deltaTime = 0.0f;
		GameScene.Send("Update");
		GameScene.Send("OnApplicationPause", true);
		m_save.m_fTowerCooltime = 100.0f;
		GameScene.Send("OnApplicationPause", false);

		// Connection sees the network again and tells BalanceController.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameScene.Send("Update");

		// 100 minus about 60 offline seconds leaves about 40.
		Assert.InRange(m_save.m_fTowerCooltime, 39.0f, 41.0f);
		// The gap is credited once.
		m_balance.UpdateCenterOfNIST(DateTime.UtcNow.Ticks);
		Assert.InRange(m_save.m_fTowerCooltime, 39.0f, 41.0f);
	}

	[Fact]
	public void TheStepFlushesTheSaveEveryFifthSecond() {
		File.Delete(PlayerPrefs.path);
		Seconds(4);
		// Four seconds don't reach the flush, and the fifth writes the file.
		Assert.False(File.Exists(PlayerPrefs.path));
		Seconds(1);
		Assert.True(File.Exists(PlayerPrefs.path));
	}

	[Fact]
	public void ASaveValueEditedByHandReadsAsItsDefault() {
		m_save.m_iWeaponLevel = 5;
		m_save.m_lMoney = 500;
		m_balance.SavePreferences();
		// Writing the money key by hand, after the preferences were saved, makes it the one value
		// that differs from what the game stored.
		PlayerPrefs.SetString("pref_scripts_money", "99999");
		PlayerPrefs.Save();

		PlayerPrefs.path = PlayerPrefs.path;
		Run();

		Assert.Equal(5, m_save.m_iWeaponLevel);
		// The untouched weapon level loads as 5, while the edited money reads as its default 0.
		Assert.Equal(0ul, m_save.m_lMoney);
	}

	[Fact]
	public void MoneyFormatsSkipEmptyGroupsAndPadTheLast() {
		Assert.Equal("0", m_balance.GetMoneyFormat(0));
		Assert.Equal("0.4m", m_balance.GetMoney2Format(400000));
		Assert.Equal("1.50k", m_balance.GetMoney2Format(1500));

		ScriptTool.SetLocalization(LANGUAGES.Korean);
		// 1,000,005 has an empty thousands group, which is skipped, and the last group is padded
		// to "005". A lone 500 keeps no padding.
		Assert.Equal("1백만005", m_balance.GetMoneyFormat(1000005));
		Assert.Equal("500", m_balance.GetMoneyFormat(500));
	}

	[Fact]
	public void InternetTimeGivesNoTickWhenNothingAnswers() {
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		// Port 0 takes a free port, and stopping the listener leaves nothing listening on it.
		InternetTime.Port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();

		Assert.Equal(0L, InternetTime.CurrentTickFromNIST().Ticks);
	}

	[Fact]
	public void EachPetHasItsOwnFreeDay() {
		m_save.m_iDay = 8;
		m_balance.CheckPetLevel(PetScript.WOLV_LILLIPUT);
		m_balance.CheckPetLevel(PetScript.WOLV_LECO);
		// On day 8 only LILLIPUT gains its free level, and LECO stays at 0.
		Assert.Equal(1, m_save.m_iPetLevel[PetScript.WOLV_LILLIPUT]);
		Assert.Equal(0, m_save.m_iPetLevel[PetScript.WOLV_LECO]);
	}
}
