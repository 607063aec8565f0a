using UnityEngine;

// 0 groups digits; the others write numbered units.
public enum LANGUAGES {
	English = 0,
	Korean = 1,
}

public static class ScriptTool {

	// True until a language is set.
	public static bool init = true;
	public static int localization = (int)LANGUAGES.English;

	public static void SetLocalization() {
		SetLocalization(LANGUAGES.English);
	}

	public static void SetLocalization(LANGUAGES language) {
		localization = (int)language;
		init = false;
	}
}
