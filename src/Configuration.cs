/*
 * An empty component that the scene adds to the AudioController object.
 */
using UnityEngine;

public class Configuration : MonoBehaviour {
}
