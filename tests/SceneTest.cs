using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the engine's part on the stand-in scene, with a PlayerPrefs file of each test's own and
/// InternetTime pointed at the stand-in daytime server. The log is kept to read the reports.
/// </summary>
public abstract class SceneTest {

	protected static readonly int s_daytimePort = DaytimeServer.Start();

	protected StringWriter m_log = new StringWriter();
	protected BalanceController m_balance;
	protected GameSaveData m_save;

	protected SceneTest() {
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Console.SetOut(m_log);
		InternetTime.Host = "127.0.0.1";
		InternetTime.Port = s_daytimePort;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".json");
		Run();
	}

	// One run of the game: the scene loads, then Awake and Start.
	protected void Run() {
		m_balance = GameScene.Load();
		GameScene.Send("Awake");
		GameScene.Send("Start");
		m_save = m_balance.mSaveData;
	}

	// One frame of just over a second each, so that each runs the per-second step once.
	protected void Seconds(int count) {
		Time.deltaTime = 1.01f;
		for(int i=0; i<count; ++i) {
			GameScene.Send("Update");
		}
	}

	protected static T Find<T>(string name) where T : MonoBehaviour {
		return GameObject.Find(name).GetComponent<T>();
	}

	protected void AssertLogged(string line) {
		Assert.Contains(line + Environment.NewLine, m_log.ToString());
	}
}
