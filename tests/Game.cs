using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Runs the game as the host does, one world per test: resets the engine stand-in and the
/// scripts' static state, loads a level through the host's builders, runs frames.
/// </summary>
public static class Game
{
	static Dictionary<FieldInfo, object> statics;

	public static void Reset()
	{
		const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		if (statics == null)
		{
			statics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(globalSettings).Assembly.GetTypes())
			{
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(all).Where(f => !f.IsLiteral && !f.IsInitOnly)) statics[f] = f.GetValue(null);
			}
		}
		foreach (KeyValuePair<FieldInfo, object> s in statics)
			s.Key.SetValue(null, s.Value is Array ? ((Array)s.Value).Clone() : s.Value);
		World.Reset();
		UnityEngine.Random.seed = 1;
		Social.localUser = new UnityEngine.SocialPlatforms.LocalUser();
		iOSMusicPlayer.isPlaying = false;
		Levels.GameStick = false;
	}

	/// <summary>Resets, lets the test set the device up, then loads the level.</summary>
	public static void Load(string level, Action setup = null)
	{
		Reset();
		if (setup != null) setup();
		Levels.Register();
		World.LoadLevelNow(level);
	}

	/// <summary>Runs frames for the given unscaled seconds, as the host does.</summary>
	public static void Run(float seconds)
	{
		int frames = (int)Math.Round(seconds / Time.frameLength);
		for (int i = 0; i < frames && !Application.quitRequested; i++)
		{
			World.RunFrame();
			Input.EndFrame();
		}
	}

	public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	/// <summary>Reads a script's private field, where the behaviour shows only there.</summary>
	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}
}
