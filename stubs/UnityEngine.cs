// Stand-in for the Unity engine: only the engine members that the game's scripts call. The engine
// itself (player loop, rendering, audio, input) is not rebuilt; the example and the tests play its
// part by sending Awake, Start, Update and OnApplicationPause through GameObject.SendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	public class Object {
		public static void Destroy(Object obj) {
			GameObject.s_objects.Remove(obj as GameObject);
		}
	}

	public class MonoBehaviour : Object {
	}

	public class GameObject : Object {
		internal static List<GameObject> s_objects = new List<GameObject>();

		public string name;
		private List<MonoBehaviour> m_components = new List<MonoBehaviour>();

		public GameObject(string name) {
			this.name = name;
			s_objects.Add(this);
		}

		public static GameObject Find(string name) {
			return s_objects.Find(obj => obj.name == name);
		}

		public T AddComponent<T>() where T : MonoBehaviour, new() {
			T component = new T();
			m_components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : MonoBehaviour {
			return m_components.Find(component => component is T) as T;
		}

		/// <summary>
		/// Calls the method of that name, private or not, on each component that has it.
		/// </summary>
		public void SendMessage(string methodName, object value = null) {
			foreach(MonoBehaviour component in m_components) {
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null) {
					method.Invoke(component, value == null ? null : new object[] { value });
				}
			}
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Time {
		// Set by whoever plays the engine's part, before each Update.
		public static float deltaTime;
	}

	public static class Mathf {
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Log10(float f) { return (float)Math.Log10(f); }
	}

	public static class Random {
		private static System.Random s_random = new System.Random();

		// The top is excluded.
		public static int Range(int min, int max) { return s_random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
	}

	/// <summary>
	/// Strings kept in memory, read from the file at path on first use and written by Save().
	/// </summary>
	public static class PlayerPrefs {
		private static string s_path = "PlayerPrefs.json";
		private static Dictionary<string, string> s_prefs;

		// Setting it, even to the same file, reads that file anew on the next use.
		public static string path {
			get { return s_path; }
			set { s_path = value; s_prefs = null; }
		}

		private static Dictionary<string, string> Prefs {
			get {
				if(s_prefs == null) {
					s_prefs = File.Exists(s_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_path)) : new Dictionary<string, string>();
				}
				return s_prefs;
			}
		}

		public static void SetString(string key, string value) {
			Prefs[key] = value;
		}

		public static string GetString(string key) {
			string value;
			return Prefs.TryGetValue(key, out value) ? value : "";
		}

		public static void Save() {
			File.WriteAllText(s_path, JsonSerializer.Serialize(Prefs));
		}
	}

	public enum NetworkReachability {
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork,
	}

	public static class Application {
		// The engine reads it from the device; here whoever plays the engine's part may set it.
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}
}
