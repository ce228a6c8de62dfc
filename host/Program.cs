/*
 * Main reads options and timed events, registers the levels, loads the chosen one and then steps
 * fixed-length frames until the time runs out or the game asks to quit. Events are held as a time
 * plus the colon-split rest, sorted by time, and consumed in order through one index. Feed turns
 * each event into an Input, AndroidInput or SendMessage call, while Result and Status read the
 * scene back by object name to print what happened.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for a player. Builds the first level, runs frames,
/// feeds the input events given on the command line and prints what a player would see.
/// </summary>
public static class Program
{
	const string Usage = "usage: Host [--seconds N] [--level NAME] [--seed N] [--prefs FILE] [--platform NAME] [--language NAME] [--gamestick] [T:key:NAME | T:button:NAME | T:axis:NAME=V | T:release:NAME | T:touch:ID:X:Y:PHASE | T:pad:ID:X:Y:PHASE | T:click:OBJECT ...]";

	public static int Main(string[] args)
	{
		float seconds = 20;
		string level = Levels.First;
		List<KeyValuePair<float, string[]>> events = new List<KeyValuePair<float, string[]>>();
		try
		{
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--seconds": seconds = Number(args[++i]); break;
					case "--level": level = args[++i]; break;
					case "--seed": UnityEngine.Random.seed = int.Parse(args[++i]); break;
					case "--prefs": PlayerPrefs.path = args[++i]; break;
					case "--platform": Application.platform = Parse<RuntimePlatform>(args[++i]); break;
					case "--language": Application.systemLanguage = Parse<SystemLanguage>(args[++i]); break;
					case "--gamestick": Levels.GameStick = true; break;
					default:
						string[] parts = args[i].Split(':');
						// At least a time, a kind and a name are required: 2.5:key:space becomes
						// time 2.5 with [key, space]. An unknown option such as --foo has one part
						// and lands here too.
						if (parts.Length < 3) throw new FormatException("bad event " + args[i]);
						events.Add(new KeyValuePair<float, string[]>(Number(parts[0]), parts.Skip(1).ToArray()));
						break;
				}
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			Console.Error.WriteLine(e.Message);
			Console.Error.WriteLine(Usage);
			// A missing option value (IndexOutOfRange), a bad number (Format) and an unknown enum
			// name (Argument) all end here with exit code 2.
			return 2;
		}

		// A device the player touches a secondary pad on has one.
		AndroidInput.secondaryTouchEnabled = events.Any(e => e.Value[0] == "pad");
		Levels.Register();
		// Subscribed before the first load, so the starting level is reported too; Result adds
		// text only on a return to the menu after a game.
		World.LevelLoaded += name => Console.WriteLine("level loaded: " + name + Result(name));
		World.LoadLevelNow(level);
		events.Sort((a, b) => a.Key.CompareTo(b.Key));
		float step = Time.frameLength;
		int frames = (int)Math.Round(seconds / step), next = 0;
		for (int f = 1; f <= frames && !Application.quitRequested; f++)
		{
			float now = f * step;
			// Takes every event due by the end of this frame; the 1e-4 slack keeps an event timed
			// exactly on a frame boundary from slipping a frame through float rounding, and events
			// past the last frame are never fed.
			for (; next < events.Count && events[next].Key <= now + 1e-4f; next++) Feed(events[next].Value);
			World.RunFrame();
			Input.EndFrame();
			// Prints once every round(1 / step) frames, that is once per simulated second, with
			// the time right-aligned in four characters.
			if (f % (int)Math.Round(1 / step) == 0) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,4:0}s {1}", now, Status()));
		}
		if (Application.quitRequested) Console.WriteLine("quit");
		return 0;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static T Parse<T>(string s) where T : struct { return (T)Enum.Parse(typeof(T), s, true); }

	static void Feed(string[] e)
	{
		switch (e[0])
		{
			case "key": Input.SetKey(e[1], true); break;
			case "button": Input.SetButton(e[1], true); break;
			case "axis":
				string[] kv = e[1].Split('=');
				Input.SetAxis(kv[0], Number(kv[1]));
				break;
			// A release clears the key, the button and the axis of that name, since the event does
			// not say which kind it undoes.
			case "release":
				Input.SetKey(e[1], false);
				Input.SetButton(e[1], false);
				Input.SetAxis(e[1], 0);
				break;
			// Phase names are parsed case-insensitively, so began and Began both work.
			case "touch": Input.SetTouch(int.Parse(e[1]), new Vector2(Number(e[2]), Number(e[3])), Parse<TouchPhase>(e[4])); break;
			case "pad": AndroidInput.SetSecondaryTouch(int.Parse(e[1]), new Vector2(Number(e[2]), Number(e[3])), Parse<TouchPhase>(e[4])); break;
			case "click":
				GameObject target = GameObject.Find(e[1]);
				if (target == null) Console.WriteLine("click: no object " + e[1]);
				else target.SendMessage("OnClick");
				break;
			default: Console.WriteLine("unknown event " + string.Join(":", e)); break;
		}
	}

	/// <summary>After a game, the result the settings object was handed.</summary>
	static string Result(string level)
	{
		GameObject g = GameObject.Find("globalSettings");
		globalSettings s = g == null ? null : g.GetComponent<globalSettings>();
		if (level != "MainMenuScene" || s == null || !s.gameplayed) return "";
		return (s.previousWin ? " - game won, score " : " - game lost, score ") + s.lastScore;
	}

	/// <summary>What a player sees: the menu's labels (a row's labels together), or the level's HUD,
	/// ship, tutorial text and targets.</summary>
	public static string Status()
	{
		string level = World.loadedLevel;
		// Joins each parent's enabled, non-empty labels with two spaces and the groups with a bar,
		// so a score row prints as one entry.
		if (level == "MainMenuScene")
			return level + ": " + string.Join(" | ", World.Scene().SelectMany(g => g.GetComponents(typeof(UILabel))).Cast<UILabel>().Where(l => l.enabled && l.text != "").GroupBy(l => l.transform.parent).Select(row => string.Join("  ", row.Select(l => l.text))));
		List<string> parts = new List<string> { level };
		foreach (string hud in new[] { "HUD_ScoreText", "HUD_BonusText", "HUD_ClockText" })
		{
			GameObject g = GameObject.Find(hud);
			// Strips HUD_ and Text: HUD_ScoreText has length 13, so Substring(4, 5) gives Score,
			// printed as score.
			if (g != null) parts.Add(hud.Substring(4, hud.Length - 8).ToLowerInvariant() + " " + g.GetComponent<exSpriteFont>().text);
		}
		GameObject bar = GameObject.Find("HUD_DamageBar");
		if (bar != null) parts.Add("health bar " + bar.GetComponent<exClipping>().width.ToString("0", CultureInfo.InvariantCulture));
		GameObject ship = GameObject.Find("hoverShip");
		if (ship != null) parts.Add("ship " + ship.transform.position);
		GlobalTargetManagerScript manager = (GlobalTargetManagerScript)UnityEngine.Object.FindObjectOfType(typeof(GlobalTargetManagerScript));
		tutorial lesson = (tutorial)UnityEngine.Object.FindObjectOfType(typeof(tutorial));
		if (lesson != null && lesson.instructionSprite.text != "") parts.Add("\"" + lesson.instructionSprite.text.Replace("\n", " ") + "\"");
		if (manager != null) parts.Add("targets " + manager.GetNumTargets());
		return string.Join(", ", parts);
	}
}
