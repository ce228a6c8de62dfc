/*
 * Shows a score on this object's sprite font 10 units up, plays its animation, and destroys the
 * object after two seconds; ShowScore must run as a coroutine.
 */
using UnityEngine;

[System.Serializable]
public class scoreGroundPointsSprite : MonoBehaviour
{


	public virtual System.Collections.IEnumerator ShowScore (int score){
		
		transform.Translate(Vector3.up*10);
		((exSpriteFont)((gameObject.GetComponent(typeof(exSpriteFont))))).text = score .ToString();
		gameObject.animation.Play();
		yield return new WaitForSeconds (2f);
		 	Object.Destroy(gameObject);
	}
	
	public virtual void Main () {}
}
