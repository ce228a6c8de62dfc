// Stand-in for the engine's third-party 2D sprite kit: sprites, sprite fonts, bitmap fonts,
// clipping rectangles and screen positions, holding the state the scripts set and read.
// Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class exPlane : MonoBehaviour
{
	public Camera renderCamera;
	public float width, height;
}

public class exSprite : exPlane
{
	public Vector2 scale = new Vector2(1, 1);
}

public class exBitmapFont : MonoBehaviour { }

public class exSpriteFont : exPlane
{
	public string text = "";
	public Vector2 scale = new Vector2(1, 1);
	public exBitmapFont fontInfo;
}

public class exClipping : exPlane
{
	public List<exPlane> planes = new List<exPlane>();
	public void AddPlane(exPlane plane) { planes.Add(plane); }
}

public class exScreenPosition : MonoBehaviour
{
	public float x, y;
}
