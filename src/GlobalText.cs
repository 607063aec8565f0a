using UnityEngine;

public static class GlobalText {

	// Per language, the unit formats for billions, millions and thousands.
	private static string[][] s_numbering = new string[][] {
		new string[] { "{0}B", "{0}M", "{0}K" },
		new string[] { "{0}십억", "{0}백만", "{0}천" },
	};

	public static string[] GetNumbering() {
		return s_numbering[ScriptTool.localization];
	}
}
