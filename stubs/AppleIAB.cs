// Stand-in for the App Store billing service: nothing of it is called, so it is empty.
using UnityEngine;

public class AppleIAB : MonoBehaviour {
}
