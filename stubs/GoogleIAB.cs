// Stand-in for the Google Play billing service: nothing of it is called, so it is empty.
using UnityEngine;

public class GoogleIAB : MonoBehaviour {
}
