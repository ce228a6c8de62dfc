/*
 * Each LateUpdate copies hoverShip's x to this object and puts it 25 units behind the ship in z,
 * keeping its own y.
 */
using UnityEngine;

[System.Serializable]
public class blackoutMask : MonoBehaviour {
	private Transform m_player;
	private Transform myTransform;

	public virtual void  Start (){
		m_player = GameObject.Find("hoverShip").transform;
		myTransform = transform;
	}
	
	public virtual void  LateUpdate (){
		var posX = myTransform.position;posX.x = m_player.position.x;myTransform.position = posX;
		var posZ = myTransform.position;posZ.z = m_player.position.z - 25;myTransform.position = posZ;
	}
}
