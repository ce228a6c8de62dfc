/*
 * MainMenuScene builds the menu scene and wires most of its panels, labels and buttons into
 * menuSelector fields as it goes. MenuButton gives a button only a MenuClickListener holding a
 * menuSelector method name, and MenuLabel gives a label only a UILabel. Program.Status prints this
 * scene's enabled labels grouped by parent, which is why each score row's labels share one Row_
 * object.
 */
using UnityEngine;

/// <summary>
/// The main menu: "Menu" (menuSelector and its music), the panels and labels its fields name,
/// buttons whose MenuClickListener sends the menu method they stand for, the rolling ships and
/// explosions behind, and the platform sign-in.
/// </summary>
public static partial class Levels
{
	static void MainMenuScene()
	{
		Settings();
		GameObject menuObject = Obj("Menu");
		Add<AudioSource>(menuObject, a => a.loop = true);
		menuSelector menu = Add<menuSelector>(menuObject);
		menu.titleCubePrefab = BlankArt("TitleCube");

		Transform main = Obj("Panel_Main").transform;
		menu.guiPanel_Main = main.gameObject;
		menu.gButton_MainStart = MenuButton("Button_MainStart", main, "DoSelectGameMode");
		menu.gLabel_MainStart = MenuLabel("Label_MainStart", menu.gButton_MainStart.transform);

		Transform scores = Obj("Panel_Scores").transform;
		menu.guiPanel_Scores = scores.gameObject;
		menu.gLabel_TitleGameMode = MenuLabel("Label_TitleGameMode", scores);
		menu.gLabel_Title1 = MenuLabel("Label_Title1", scores);
		menu.gLabel_Title2 = MenuLabel("Label_Title2", scores);
		Transform header = Obj("Row_Header", scores).transform;
		menu.gLabel_ScorePanScore = MenuLabel("Label_Score", header);
		menu.gLabel_ScorePanKills = MenuLabel("Label_Kills", header);
		menu.gLabel_ScorePanBonus = MenuLabel("Label_Bonus", header);
		// Five score rows; array index i matches the object Row_(i+1), whose three labels reuse
		// the names Score, Kills and Bonus.
		menu.gLabel_Scores = new UILabel[5];
		menu.gLabel_Kills = new UILabel[5];
		menu.gLabel_Bonus = new UILabel[5];
		for (int i = 0; i < 5; i++)
		{
			Transform row = Obj("Row_" + (i + 1), scores).transform;
			menu.gLabel_Scores[i] = MenuLabel("Score", row);
			menu.gLabel_Kills[i] = MenuLabel("Kills", row);
			menu.gLabel_Bonus[i] = MenuLabel("Bonus", row);
		}

		Transform mode = Obj("Panel_GameMode").transform;
		menu.guiPanel_GameMode = mode.gameObject;
		// Eleven buttons, each named Button_ plus the method it sends and kept in no field; a
		// click event such as 1:click:Button_StartEasy finds one by that name.
		foreach (string method in new[] { "GameModePrev", "GameModeNext", "GameModeSelected", "GameDiffPrev", "GameDiffNext", "GameDiffSelected", "GoBackSelectMode", "DoResetMainMenu", "StartEasy", "StartNormal", "StartHard" })
			MenuButton("Button_" + method, mode, method);
		menu.guiPanel_GameModeDesc = Obj("Panel_GameModeDesc");
		menu.gLabel_modeTitle = MenuLabel("Label_ModeTitle", menu.guiPanel_GameModeDesc.transform);
		menu.gLabel_modeDescription = MenuLabel("Label_ModeDescription", menu.guiPanel_GameModeDesc.transform);

		menu.guiPanel_GamePlayed = Obj("Panel_GamePlayed");
		// DoResetMainMenu is sent by three buttons: this one, Button_ExitCancel and
		// Button_DoResetMainMenu.
		menu.gButton_ScoreDone = MenuButton("Button_ScoreDone", menu.guiPanel_GamePlayed.transform, "DoResetMainMenu");
		menu.gLabel_PlayedDone = MenuLabel("Label_Done", menu.gButton_ScoreDone.transform);
		menu.guiPanel_ConfirmExit = Obj("Panel_ConfirmExit");
		MenuButton("Button_ExitCancel", menu.guiPanel_ConfirmExit.transform, "DoResetMainMenu");
		// Pressed by the menu itself (touch and pad take the same path), so kept out of the panels.
		menu.gButton_GameStart = MenuButton("Button_GameStart", null, "StartGame");

		GameObject background = Obj("RollingEnemies");
		// The background gets its own explosion pool, because this scene builds no GlobalManager.
		ExplosionPool(background);
		Add<menuRollingEnemies>(background, r =>
		{
			r.ship1 = BlankArt("MenuShip1").gameObject;
			r.ship2 = BlankArt("MenuShip2").gameObject;
			r.ship1speed = r.ship2speed = 60;
		});
		Add<GameCenterSupport>(Obj("GameCenter"));
	}

	static UILabel MenuLabel(string name, Transform parent) { return Add<UILabel>(Obj(name, parent)); }

	static GameObject MenuButton(string name, Transform parent, string method)
	{
		GameObject b = Obj(name, parent);
		Add<MenuClickListener>(b, l => l.methodNameToCall = method);
		return b;
	}
}
