// Stands in for the iOS device's music player (no engine, no device here): the host or a test sets its state.
public static class iOSMusicPlayer
{
	public static bool isPlaying;
}
