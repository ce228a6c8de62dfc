/*
 * Locks the screen to landscape, allows autorotation only between the two landscape sides, then
 * loads MainMenuScene.
 */
using UnityEngine;

[System.Serializable]
public class orientationCheck : MonoBehaviour {

	public virtual void  Awake (){
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Application.LoadLevel ("MainMenuScene");
	}
	
	public virtual void Main () {}
}
