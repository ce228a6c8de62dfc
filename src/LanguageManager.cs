using System.Collections.Generic;
using UnityEngine;

public enum Language { English, French, German, Italian, Portuguese, Spanish, Chinese_Simple }

/// <summary>
/// Texts of the chosen language, read from Resources/Languages/&lt;Language&gt;.txt as KEY=text lines.
/// A key with no text answers itself, so a gap shows on screen instead of failing.
/// </summary>
public class LanguageManager {
	
	private static Dictionary<string, string> texts = new Dictionary<string, string>();
	
	public static void LoadLanguageFile(Language language)
	{
		texts.Clear();
		TextAsset file = Resources.Load("Languages/" + language) as TextAsset;
		if (file == null)
			return;
		
		foreach (string line in file.text.Split('\n'))
		{
			int split = line.IndexOf('=');
			if (split > 0)
				texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
		}
	}
	
	public static string GetText(string key)
	{
		string text;
		if (texts.TryGetValue(key, out text))
			return text;
		return key;
	}
}
