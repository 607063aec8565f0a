// Stand-in for the Unity scene: creates the objects that the game finds by name, with their
// components, and sets the values that the scene holds for them.
using UnityEngine;

public static class GameScene {

	public static GameObject[] objects = new GameObject[0];

	/// <summary>
	/// Destroys the last scene's objects, creates this one's and returns its BalanceController.
	/// </summary>
	public static BalanceController Load() {
		foreach(GameObject obj in objects) {
			Object.Destroy(obj);
		}

		GameObject player = new GameObject("PLAYER");
		player.AddComponent<PlayerController>();
		GameObject pet = new GameObject("PET");
		pet.AddComponent<PetController>();
		GameObject dataSheet = new GameObject("DataSheet");
		dataSheet.AddComponent<PropertyScript>();
		dataSheet.AddComponent<SkillScript>();
		dataSheet.AddComponent<PetScript>();
		dataSheet.AddComponent<RankScript>();
		GameObject cameraBattle = new GameObject("CameraBattle");
		cameraBattle.AddComponent<BattleUIController>();
		GameObject audioController = new GameObject("AudioController");
		audioController.AddComponent<Configuration>();
		audioController.AddComponent<SoundController>();
		GameObject scripts = new GameObject("Scripts");
		scripts.AddComponent<GoogleIGAWorks>();
		scripts.AddComponent<AchievementController>();
		BalanceController balance = scripts.AddComponent<BalanceController>();
		// Chests sold a second per transport level, one value per transport. Each is under 100, so
		// a transport's first level costs nothing.
		balance.mHeightValues = new int[] { 2, 10, 30, 60, 90, 0, 0, 0, 0, 0 };
		GameObject update = new GameObject("Update");
		update.AddComponent<Connection>();

		objects = new GameObject[] { player, pet, dataSheet, cameraBattle, audioController, scripts, update };
		return balance;
	}

	/// <summary>
	/// Sends an engine message to every object of the scene, as the engine does.
	/// </summary>
	public static void Send(string message, object value = null) {
		foreach(GameObject obj in objects) {
			obj.SendMessage(message, value);
		}
	}
}
