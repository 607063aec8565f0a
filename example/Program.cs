using UnityEngine;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

/// <summary>
/// Plays the engine's part: loads the scene, points InternetTime at the stand-in daytime server,
/// sends Awake and Start, then Update once a frame for the seconds given (3 by default), and saves
/// PlayerPrefs as the engine does on quit.
/// </summary>
public static class Program {

	public static void Main(string[] args) {
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 3.0f;

		InternetTime.Host = "127.0.0.1";
		InternetTime.Port = DaytimeServer.Start();

		GameScene.Load();
		GameScene.Send("Awake");
		GameScene.Send("Start");

		Stopwatch clock = Stopwatch.StartNew();
		float last = 0.0f;
		while(last < seconds) {
			Thread.Sleep(16);
			float now = (float)clock.Elapsed.TotalSeconds;
			Time.deltaTime = now - last;
			last = now;
			GameScene.Send("Update");
		}

		PlayerPrefs.Save();
	}
}
