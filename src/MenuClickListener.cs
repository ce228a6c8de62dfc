/*
 * On click, sets the screen sleep timeout back to the system setting, then calls the method named
 * in methodNameToCall on the scene's "Menu" object.
 */
using UnityEngine;

public class MenuClickListener : MonoBehaviour
{
	menuSelector menu;	
	public string methodNameToCall;
	
//==================

	public void Start ()
	{
		menu = (menuSelector)GameObject.Find("Menu").GetComponent(typeof(menuSelector));
	}

//==================

	public void OnClick ()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		menu.SendMessage(methodNameToCall);
	}

//==================
		
    public void Main() { }
}
