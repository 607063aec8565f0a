// Stand-in for the analytics service: each event and parameter is logged, nothing is sent.
using UnityEngine;

public class GoogleIGAWorks : MonoBehaviour {

	public void LogCustomEvent(string name) {
		Debug.Log("LogCustomEvent / " + name);
	}

	public void LogCustomParameter(string name) {
		Debug.Log("LogCustomParameter / " + name);
	}
}
