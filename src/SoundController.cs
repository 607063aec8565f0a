using UnityEngine;

public class SoundController : MonoBehaviour {

	public enum SOUND {
		effect_guardian,
		effect_boss_dead,
	}

	// There is no audio device: the looping sound is kept and what plays is logged.
	public bool m_bLooping = false;
	public SOUND m_eLoop;

	public void PlayLoop(SOUND sound) {
		m_eLoop = sound;
		m_bLooping = true;
		Debug.Log("PlayLoop / " + sound.ToString());
	}

	public void StopLoop(SOUND sound) {
		m_bLooping = false;
		Debug.Log("StopLoop / " + sound.ToString());
	}

	public void PlayOnce(SOUND sound) {
		Debug.Log("PlayOnce / " + sound.ToString());
	}
}
