/*
 * Reusable score popup. The font stays hidden until ShowScore, run as a coroutine, waits 1.2
 * seconds and shows the score with its animation for one second. It then blanks the text and parks
 * the object far off screen instead of destroying it.
 */
using UnityEngine;

[System.Serializable]
public class scorePointSprite : MonoBehaviour{

	private exSpriteFont myExFont;
	private Transform myTransform;
	private Animation myAnimation;
	private Vector3 offscreenVec = new Vector3(-1000, -1200 , -1400);
	

	public virtual void  Awake (){
		myExFont = (exSpriteFont)((gameObject.GetComponent(typeof(exSpriteFont))));
		myTransform = transform;
		myAnimation = animation;
		
		myExFont.enabled = false;
	}
	
	public virtual System.Collections.IEnumerator ShowScore (int score){
		
		//wait for ship position before showing score
		yield return new WaitForSeconds (1.2f);
		
		myExFont.enabled = true;
		
		
		myExFont.text = score .ToString();
		gameObject.animation.Play();
		
		yield return new WaitForSeconds (1.0f);
		
		
		myExFont.text = string.Empty;
		myExFont.enabled = false;
		myTransform.position = offscreenVec;
		
	}
	
	public virtual void Main () {}
}
