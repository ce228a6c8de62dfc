// Placeholders until each level's builder is written.
public static partial class Levels
{
	static void MainMenuScene() { throw new System.NotImplementedException("MainMenuScene is not built yet"); }
	static void Invasion() { throw new System.NotImplementedException("Invasion is not built yet"); }
	static void Downpour() { throw new System.NotImplementedException("Downpour is not built yet"); }
	static void Gauntlet() { throw new System.NotImplementedException("Gauntlet is not built yet"); }
	static void Countdown() { throw new System.NotImplementedException("Countdown is not built yet"); }
	static void KingOfTheHill() { throw new System.NotImplementedException("KingOfTheHill is not built yet"); }
	static void Tutorial() { throw new System.NotImplementedException("Tutorial is not built yet"); }
	/// <summary>The objects every game level shares (settings, GlobalManager and pools, hoverShip,
	/// trackers, cameras, HUD, walls, ground, input controllers).</summary>
	public static void Base() { Settings(); }
}
