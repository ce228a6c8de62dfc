// Stand-in for the engine's third-party UI kit: UILabel, UIAtlas, UIFont and UICamera, holding
// the state the scripts set and read. Nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
}
