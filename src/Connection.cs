using UnityEngine;

/// <summary>
/// Watches the network and tells BalanceController when the connection changes.
/// </summary>
public class Connection : MonoBehaviour {

	private BalanceController mPrefBalance;
	private bool m_bConnected;

	void Start() {
		mPrefBalance = GameObject.Find("Scripts").GetComponent<BalanceController>();
		m_bConnected = IsNetworkConnected();
	}

	void Update() {
		if(IsNetworkConnected() != m_bConnected) {
			m_bConnected = !m_bConnected;
			mPrefBalance.OnInternetConnected(m_bConnected);
		}
	}

	public bool IsNetworkConnected() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
