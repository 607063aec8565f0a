/*
 * Builds display strings from the BalanceController's save data (money, chests against the storage
 * maximum, sell rate and the last chest sale) and logs them where a UI would draw them.
 */
using UnityEngine;

public class BattleUIController : MonoBehaviour {

	public string m_strMoney;
	public string m_strChests;
	public string m_strSellPerSecond;
	public string m_strChestMoney;

	// Found when first needed, since BalanceController.Awake calls RefreshUI for a new player.
	private BalanceController Balance {
		get { return GameObject.Find("Scripts").GetComponent<BalanceController>(); }
	}

	public void RefreshUI() {
		BalanceController balance = Balance;
		m_strMoney = balance.GetMoneyFormat(balance.mSaveData.m_lMoney);
		m_strChests = balance.GetMoneyFormat(balance.mSaveData.m_lChests) + " / " + balance.GetMoneyFormat(balance.GetStorageMax());
		m_strSellPerSecond = balance.GetMoneyFormat(balance.mSaveData.m_lSellPerSecond);

		Debug.Log("RefreshUI / " + m_strMoney + " / " + m_strChests + " / " + m_strSellPerSecond);
	}

	public void ShowChestMoneyChanged(ulong amount) {
		// The amount gets a leading plus sign, so 12 reads as +12.
		m_strChestMoney = "+" + Balance.GetMoneyFormat(amount);

		Debug.Log("ShowChestMoneyChanged / " + m_strChestMoney);
	}
}
