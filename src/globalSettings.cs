/*
 * Persistent settings object that survives scene loads: its first instance keeps itself alive,
 * reads Android screen metrics and input, loads stored preferences, picks the font atlas and
 * language file from the system language, and applies build-flag overrides. Preferences live in
 * PlayerPrefs under the string keys below. The volume, music and quality setters write through at
 * once, while camera shake and the rate-app counters are written only by SavePrefs. Gameplay
 * scripts report results through the EndGame methods and read quality flags through the Use*
 * getters. Other scripts read the static scaling values that Awake computes.
 */
using UnityEngine;

[System.Serializable]
public class globalSettings : MonoBehaviour {
	
	[System.NonSerialized]
	private static int scriptInstanceID;
	/// <summary>
	/// Set to 0 only for the instance that claimed the slot; any other instance keeps -1.
	/// </summary>
	private int myInstanceID = -1;
	
	/// <summary>
	/// Shared atlas and font that UI elements reference; Awake points their replacement at the
	/// latin or chinese pair below.
	/// </summary>
	public UIAtlas refAtlas;
	public UIFont refFont;
	public UIAtlas latinAtlas;
	public UIFont latinFont;
	public UIAtlas chineseAtlas;
	public UIFont chineseFont;
	public bool useLatinFont = true;
	
	public int lastScore;
	public bool previousWin;
	
	public bool gameplayed = false;
	[System.NonSerialized]
	public static float screenDensityScaling = 1.0f;
	[System.NonSerialized]
	public static float touchPadScale = 1.0f;
	[System.NonSerialized]
	public static float tutorialTextScale = 1f;
	
	[System.NonSerialized]
	public static float radarExtraScaling;
	
	public bool BUILD_FLAG_GAME_DEMO;
	public bool BUILD_FLAG_THUMBSTAR;
	public bool BUILD_FLAG_RATE_BUTTON = true;
	public bool BUILD_FLAG_GAMESTICK = false;
	public bool BUILD_FLAG_BLUETOOTH = false;
	
	public int gameClock;
	public bool gameCountdownMode;
	public int gameHighestBonus;
	public int gameTargetsDestroyed;

	private string prefKeyVolume = "prefsVolumeKey";
	private string prefKeyScore = "prefsScore";
	private string prefKeyQuality = "prefsQuality";
	private string prefKeyMusic = "prefsMusic";
	private string prefKeyCameraShake = "prefCameraShake";
	private string prefKeyFirstRun = "prefsFirstRun";
	private string prefKeyPositiveGamesPlayed = "prefPositiveGamesPlayed";
	private string prefKeyRateApp = "prefRateApp";
	private string prefKeyRateThreshold = "prefRateThreshold";
		
	/// <summary>
	/// Derived from the quality level in SetQualityLevel and read through the Use* getters; all
	/// true until a level is applied.
	/// </summary>
	private bool qualEnableDetailObjects = true;
	private bool qualUseHighQualityObjects = true;
	private bool qualUseLights = true;
	private bool qualUseUltra = true;

	/// <summary>
	/// Clamped index into QualitySettings.names, forced to 0 when BUILD_FLAG_GAMESTICK is set.
	/// </summary>
	private int prefQualitySetting;
	private float prefGameVolume = 1.0f;
	public bool prefFirstRun = true;
	private bool prefMusic;
	private int prefCameraShake;

	
	public int scoreMode;
	public int modeSelection = -1;
	public int difficultySelection;
	public int numHighScores = 5;
	
	public int prefRateApp;
	public int prefRateThreshold;
	public int prefPositiveGamesPlayed;
	
	public bool iPodPlaying;
	
	private bool xperiaDevice;
		
	/// <summary>
	/// Values returned by PlayerPrefs when a key has never been written; camera shake 2 maps to the
	/// strongest shake in myCamera.
	/// </summary>
	private float prefDefaultVolume = 1.0f;
	private int prefDefaultQuality = 2;
	private int prefDefaultMusic = 1;
	private int prefDefaultCameraShake = 2;
	[System.NonSerialized]
	private static int prefDefaultRateThreshold = 40;
	private int prefDefaultRateApp;

	[System.NonSerialized]
	public static int GameStickWidth = 1280;
	[System.NonSerialized]
	public static int GameStickHeight = 720;
	
	[System.NonSerialized]
	public static float RadarSize_SMALL = 1.0f;
	
	public virtual void Awake()
	{
		
		// Reset first so that only the Android branch below can turn it on, and the
		// BUILD_FLAG_GAMESTICK branch turns it off again.
		BUILD_FLAG_BLUETOOTH = false;
		
		// The first instance survives scene changes and claims the slot. A copy placed in a later
		// scene finds the counter at 1 and destroys its own game object.
		if (scriptInstanceID == 0)
		{
			DontDestroyOnLoad(gameObject);
			scriptInstanceID++;
			myInstanceID = 0;
		}
		
		if (myInstanceID != 0)
			Destroy(gameObject);
		
		touchPadScale = 1.0f;
		tutorialTextScale = 1.0f;
		
		// -1 means no mode has been chosen yet.
		modeSelection = -1;
		
		if (Application.platform == RuntimePlatform.Android)
		{
			GetAndroidScreenInfo();
			// Devices with secondary touch input set xperiaDevice; every other Android device
			// turns BUILD_FLAG_BLUETOOTH on.
			if (AndroidInput.secondaryTouchEnabled)
			{
				xperiaDevice = true;
				if (Debug.isDebugBuild) Debug.Log ("Xperia Play Device - Secondary touch input detected.");
			}
			else
			{
				xperiaDevice = false;
				BUILD_FLAG_BLUETOOTH = true;
				if (Debug.isDebugBuild) Debug.Log ("No secondary touch detected");
			}
		}

		if (Debug.isDebugBuild) Debug.Log ("Application target framerate: " + Application.targetFrameRate);
		
		// Preferences load before language setup, and LoadPrefs also applies the stored quality
		// level through SetQualityLevel.
		LoadPrefs();
		
		useLatinFont = true;
		SystemLanguage sLang;
		Language cLang = 0;
		sLang = Application.systemLanguage;
		
		// With BUILD_FLAG_GAMESTICK the device language is ignored and English is always used.
		if (BUILD_FLAG_GAMESTICK == true)
			sLang = SystemLanguage.English;
		
		if (Debug.isDebugBuild)
		{
			Debug.Log ("***");
			Debug.Log ("System Lang: [" + sLang + "]");
			Debug.Log ("***");
		}
		
		// Only Chinese switches to the non-latin atlas; any unlisted system language falls back to
		// English with the latin font.
		switch (sLang)
		{
			case SystemLanguage.French:
				cLang = Language.French;
				break;
			case SystemLanguage.German:
				cLang = Language.German;
				break;
			case SystemLanguage.Italian:
				cLang = Language.Italian;
				break;
			case SystemLanguage.Portuguese:
				cLang = Language.Portuguese;
				break;
			case SystemLanguage.Spanish:
				cLang = Language.Spanish;
				break;
			case SystemLanguage.English:
				cLang = Language.English;
				break;
			case SystemLanguage.Chinese:
				cLang = Language.Chinese_Simple;
				useLatinFont = false;
				break;
			default:
				if (Debug.isDebugBuild) Debug.Log ("Using default language");
				cLang = Language.English;
				break;
		}
		
		// load the atlas based on language
		if (useLatinFont == true)
		{
			if (Debug.isDebugBuild) Debug.Log ("Loading latin atlas");
			refAtlas.replacement = latinAtlas;
			refFont.replacement = latinFont;
		}
		else
		{
			if (Debug.isDebugBuild) Debug.Log ("Loading chinese atlas");
			refAtlas.replacement = chineseAtlas;
			refFont.replacement = chineseFont;
		}
		
		LanguageManager.LoadLanguageFile(cLang);
		
		// BUILD_FLAG_GAMESTICK overrides the other build flags, whatever their inspector values or
		// what the Android check set.
		if (BUILD_FLAG_GAMESTICK == true)
		{
			BUILD_FLAG_GAME_DEMO = false;
			BUILD_FLAG_RATE_BUTTON = false;
			BUILD_FLAG_THUMBSTAR = false;
			BUILD_FLAG_BLUETOOTH = false;
			
			// test is required to stop the screen
			// session being reset whenever the screen
			// is locked then unlocked
			if (Screen.width > GameStickWidth)
				Screen.SetResolution(GameStickWidth, GameStickHeight, true);

			// keep fonts nice and large
			if (Application.platform != RuntimePlatform.Android)
			{
				// Reached only off Android, where GetAndroidScreenInfo never ran; scaling is fixed
				// at 1.5 and the frame rate is capped at 30.
				screenDensityScaling = 1.5f;
				Application.targetFrameRate = 30;
				
			}
				
		}
	}
	
	/// <summary>
	/// Stores the result for the menu scene. This object outlives the scene change, so the menu can
	/// read lastScore, previousWin and gameplayed after loading.
	/// </summary>
	public virtual void EndGameWin(int score)
	{
		lastScore = score;
		previousWin = true;
		Application.LoadLevel("MainMenuScene");
		gameplayed = true;
	}
	public virtual void EndGameDead(int score)
	{
		lastScore = score;
		previousWin = false;
		Application.LoadLevel("MainMenuScene");
		gameplayed = true;		
	}
	
	/// <summary>
	/// Leaves without a result: score 0, not a win, and gameplayed false, so the menu treats it as
	/// no finished game.
	/// </summary>
	public virtual void ReturnToMenu()
	{
		lastScore = 0;
		previousWin = false;
		Application.LoadLevel("MainMenuScene");
		gameplayed = false;		
	}
	
	/// <summary>
	/// Quality is not written here; SetQualityLevel stores it whenever a level is applied.
	/// </summary>
	public virtual void SavePrefs()
	{
		SavePrefVolume();
		SavePrefMusic();
		SavePrefCameraShake();
		
		PlayerPrefs.SetInt(prefKeyRateApp, prefRateApp);
		PlayerPrefs.SetInt(prefKeyPositiveGamesPlayed, prefPositiveGamesPlayed);
		PlayerPrefs.SetInt(prefKeyRateThreshold, prefRateThreshold);
	}
	
	private void SavePrefVolume()
	{
		PlayerPrefs.SetFloat(prefKeyVolume, prefGameVolume);

	}
	
	/// <summary>
	/// Stored as 1 or 0; LoadPrefs treats only 1 as enabled.
	/// </summary>
	private void SavePrefMusic()
	{
		if (prefMusic)
			PlayerPrefs.SetInt(prefKeyMusic, 1);
		else
			PlayerPrefs.SetInt(prefKeyMusic, 0);
	}
	
	private void SavePrefQuality()
	{
		PlayerPrefs.SetInt(prefKeyQuality, prefQualitySetting);
	}
	
	private void SavePrefCameraShake()
	{		
		PlayerPrefs.SetInt(prefKeyCameraShake, prefCameraShake);
	}
	
	/// <summary>
	/// Reads every preference, using the prefDefault values for keys never written.
	/// </summary>
	public virtual void LoadPrefs() 
	{	
		int iPrefsMusic = 0;
		
		prefGameVolume = PlayerPrefs.GetFloat(prefKeyVolume, prefDefaultVolume);
		
		SetQualityLevel(PlayerPrefs.GetInt(prefKeyQuality, prefDefaultQuality));
	
		iPrefsMusic = PlayerPrefs.GetInt(prefKeyMusic, prefDefaultMusic);
		if (iPrefsMusic == 1)
			prefMusic = true;
		else
			prefMusic = false;
		
		// Cached once here; GetMusicEnabled asks iOSBridge again on each call instead of using
		// this field.
		iPodPlaying = iOSBridge.CheckIPodPlaying();
		
		// A missing key means a first launch: this session reports true, and 0 is written so later
		// launches report false.
		int firstRun = PlayerPrefs.GetInt(prefKeyFirstRun, 1);
		if (firstRun == 1)
		{
			prefFirstRun = true;
			PlayerPrefs.SetInt(prefKeyFirstRun, 0);
		}
		else
		{
			prefFirstRun = false;
		}
		
		prefCameraShake = PlayerPrefs.GetInt(prefKeyCameraShake, prefDefaultCameraShake);
		
		// prefRateApp and prefPositiveGamesPlayed default to 0; prefRateThreshold defaults to 40.
		prefRateApp = PlayerPrefs.GetInt(prefKeyRateApp, 0);
		prefRateThreshold = PlayerPrefs.GetInt(prefKeyRateThreshold, prefDefaultRateThreshold);
		
		prefPositiveGamesPlayed = PlayerPrefs.GetInt(prefKeyPositiveGamesPlayed, 0);
	}
	
	/// <summary>
	/// Writes through to PlayerPrefs at once but does not touch AudioListener; myCamera applies the
	/// stored volume in its Start.
	/// </summary>
	public virtual void SetVolumeLevel(float volume)
	{
		prefGameVolume = volume;
		SavePrefVolume();
	}
	
	public virtual float GetVolumeLevel() { return prefGameVolume; }
	
	public virtual void SetMusicEnabled(bool music)
	{
		prefMusic = music;
		SavePrefMusic();
	}
	
	/// <summary>
	/// Reports false whenever iOSBridge.CheckIPodPlaying returns true, regardless of the stored
	/// preference.
	/// </summary>
	public virtual bool GetMusicEnabled()
	{
		if (iOSBridge.CheckIPodPlaying() == false)
			return prefMusic;
		else
			return false;
	}
	
	/// <summary>
	/// Kept in memory until SavePrefs writes it. myCamera reads it in Awake, so a change affects
	/// only cameras created afterwards.
	/// </summary>
	public virtual void SetCameraShake(int shake)
	{
		prefCameraShake = shake;
	}
	
	public virtual int GetCameraShake ()
	{
		return prefCameraShake;
	}
	
	public virtual bool IsXperiaDevice()
	{ return xperiaDevice; }
	
	/// <summary>
	/// Values at or above the number of Unity quality levels clamp to the highest; negative values
	/// return with nothing changed. Example with six levels: 9 becomes 5. Level 2 enables detail
	/// and high-quality objects but not dynamic lights or ultra mode. Level 4 or more enables all
	/// four flags.
	/// </summary>
	public virtual void SetQualityLevel(int quality)
	{
		if (quality >= QualitySettings.names.Length)
			quality = (QualitySettings.names.Length - 1);
		else if (quality < 0)
			return;
			
		
		prefQualitySetting = quality;
		if (BUILD_FLAG_GAMESTICK)
		{
			// The requested level is ignored and not written to PlayerPrefs.
			prefQualitySetting = 0;
			SetGameStickQuality();			
		}
		else
		{
			// Used by menu system to update prefs
			SavePrefQuality();				

			// The thresholds are cumulative: level 1 adds detail objects, 2 high-quality objects,
			// 3 dynamic lights and 4 ultra mode.
			if (quality < 4)
				qualUseUltra = false;
			else
				qualUseUltra = true;// restrict functionality, but still allow higher detail quality settings on PC and non mobile systems

			// call unity
			QualitySettings.SetQualityLevel(quality, true);

			// set global settings
			if (quality < 1)
				qualEnableDetailObjects = false;
			else
				qualEnableDetailObjects = true;
			
			if (quality < 2)
				qualUseHighQualityObjects = false;
			else
				qualUseHighQualityObjects = true;

			if (quality < 3)
				qualUseLights = false;
			else
				qualUseLights = true;
		}
	}
	
	/// <summary>
	/// Fixed profile: Unity level 0 with a 16-bit display buffer, lights off, high-quality objects
	/// and ultra mode on. qualEnableDetailObjects keeps the value it already had.
	/// </summary>
	private void SetGameStickQuality()
	{
		if (Debug.isDebugBuild)
			Debug.Log ("SetGameStickQuality called");
		// Override For GameStick
		// Use 16 bit colour
		qualUseLights = false;
		qualUseHighQualityObjects = true;
		qualUseUltra = true;
		Handheld.use32BitDisplayBuffer = false;
		QualitySettings.SetQualityLevel(prefQualitySetting, true);
	}
	
	public virtual int GetQualityLevel() { return prefQualitySetting; }
	
	public virtual bool IsFirstRun() { return prefFirstRun; }
	
	public virtual bool UseExtraDetails() { return qualEnableDetailObjects; }
	public virtual bool UseHighQualityObjects() { return qualUseHighQualityObjects; }
	public virtual bool UseDynamicLights() { return qualUseLights; }
	public virtual bool UseUltraMode() { return qualUseUltra; }
	
	/// <summary>
	/// Reads DisplayMetrics through JNI: the current activity, its window manager and its default
	/// display, whose getMetrics call fills dmObject. Only Awake calls this, and only on Android.
	/// </summary>
	public virtual void GetAndroidScreenInfo()
	{
	    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    AndroidJavaClass dmClass = new AndroidJavaClass("android.util.DisplayMetrics");
		AndroidJavaObject dmObject = new AndroidJavaObject("android.util.DisplayMetrics");

		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	
		AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager");

		AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay");

		display.Call("getMetrics", dmObject);
		
		float density = dmObject.Get<float>("density");
		int densityDpi = dmObject.Get<int>("densityDpi");
		int heightPixels = dmObject.Get<int>("heightPixels");
		int widthPixels = dmObject.Get<int>("widthPixels");
		float scaledDensity = dmObject.Get<float>("scaledDensity");
		float xdpi = dmObject.Get<float>("xdpi");
		float ydpi = dmObject.Get<float>("ydpi");
	
		
		if (Debug.isDebugBuild)
		Debug.Log("android.util.DisplayMetrics" +
			"\nDensity: " + density +
			"\nDensityDPI: " + densityDpi +
			"\nHeightPixels: " + heightPixels +
			"\nWidthPixels: " + widthPixels + 
			"\nScaledDensity: " + scaledDensity +
			"\nXDPI: " + xdpi +
			"\nYDPI: " + ydpi +
			"\n.");
		
		if (BUILD_FLAG_GAMESTICK == false)
		{
			// touchPadScale is taken before the large-screen bump. Example: scaledDensity 2.0
			// gives scaling 2.0, touch pad 1.5 and tutorial text 0.45 + 1.0 = 1.45. A 1280-wide
			// screen with scaledDensity 1.0 gives touch pad 0.75, scaling 1.5 and tutorial text
			// 1.2.
			screenDensityScaling = scaledDensity;
			touchPadScale = (screenDensityScaling * 0.75f);
			
			// Fix for the nexus 7 in that it is 1024+ and has a higher score
			// but thinks it has a lower scaling
			// found that using 1.5 here makes the interface better in landscape
			
			if (widthPixels >= 1024 && scaledDensity == 1.0f)
			{
				screenDensityScaling = 1.5f;
			if (Debug.isDebugBuild)
				Debug.Log ("Large screen, bumping scale to 1.5");
			}
			
			tutorialTextScale = 0.45f + (screenDensityScaling * 0.50f);
		}
		else
		{
			// tutorialTextScale keeps the 1.0 that Awake set.
			screenDensityScaling = 1.0f;
			touchPadScale = (screenDensityScaling * 0.75f);
			
		}
	}
	
	/// <summary>
	/// Forces a garbage collection, then zeroes the per-level counters before a new level starts.
	/// </summary>
	public virtual void ResetLevelState()
	{
		// Game Values
		System.GC.Collect();
		gameClock = 0;
		gameHighestBonus = 0;
		gameTargetsDestroyed = 0;
		gameCountdownMode = false;

	}

    /// <summary>
    /// Unity calls this after each scene load, so the persistent instance collects garbage on every
    /// load.
    /// </summary>
    public virtual void OnLevelWasLoaded(int level) {
        System.GC.Collect();
    }
	
	public virtual int GetDefaultRateThreshold()
	{
		return prefDefaultRateThreshold;
	}
	
}
