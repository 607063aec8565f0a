using UnityEngine;

public class PetController : MonoBehaviour {

	public bool[] m_bShown = new bool[PetScript.PET_COUNT];

	/// <summary>
	/// Shows each pet whose level is above 0. There is no renderer: which are shown is kept and
	/// logged.
	/// </summary>
	public void ShowPet() {
		GameSaveData saveData = GameObject.Find("Scripts").GetComponent<BalanceController>().mSaveData;
		for(int i=0; i<PetScript.PET_COUNT; ++i) {
			m_bShown[i] = saveData.m_iPetLevel[i] > 0;
		}

		Debug.Log("ShowPet / " + string.Join(", ", m_bShown));
	}
}
