using UnityEngine;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// PlayerPrefs with a check value beside each value, made from the value and one of Keys. A value
/// whose check does not match, such as one edited by hand, reads as the default.
/// </summary>
public static class EncryptedPlayerPrefs {

	public static string[] Keys;

	public static void SetInt(string key, int value) {
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static void SetFloat(string key, float value) {
		SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.SetString(key + "_check", Check(value, Keys[UnityEngine.Random.Range(0, Keys.Length)]));
	}

	public static int GetInt(string key, int defaultValue) {
		int value;
		return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static float GetFloat(string key) {
		float value;
		float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static string GetString(string key) {
		string value = PlayerPrefs.GetString(key);
		string check = PlayerPrefs.GetString(key + "_check");
		foreach(string secret in Keys) {
			if(check == Check(value, secret)) {
				return value;
			}
		}
		return "";
	}

	private static string Check(string value, string secret) {
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value + secret)));
	}
}
