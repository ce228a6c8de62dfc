using UnityEngine;

public class iOSBridge {
	
	/// <summary>
	/// Whether the device's music player is playing; only an iOS device has one to ask.
	/// </summary>
	public static bool CheckIPodPlaying()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			return iOSMusicPlayer.isPlaying;
		return false;
	}
}
