// Stand-in for the game engine's renderers, cameras, lights, audio and animation (UnityEngine).
// Nothing is drawn or heard: each holds the state the scripts set (enabled, material, widths,
// positions, clips played) so they and the tests can read it. Renderers get OnBecameVisible /
// OnBecameInvisible from the enabled perspective cameras' view.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Material() { }
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		internal bool visible;
		public bool isVisible { get { return visible; } }

		internal static void UpdateVisibility()
		{
			// Orthographic cameras are skipped and only the transform's position is tested, unlike
			// Unity, where any rendering camera counts and the renderer's bounds decide
			// visibility.
			Camera[] cams = Camera.allCameras.Where(c => !c.orthographic).ToArray();
			foreach (Renderer r in World.Active<Renderer>().ToList())
			{
				bool now = r.enabled && cams.Any(c => c.Sees(r.transform.position));
				if (now == r.visible) continue;
				r.visible = now;
				World.Send(r.go, now ? "OnBecameVisible" : "OnBecameInvisible", null, false, false);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time = 1;
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			// Setting past the end grows the array here, unlike Unity, which needs positionCount
			// raised first.
			if (index >= positions.Length) Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public class Light : Behaviour { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5;
		public bool orthographic;

		public static Camera[] allCameras { get { return World.Active<Camera>().Where(c => c.enabled).ToArray(); } }
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = HalfHeight(p.z), w = h * aspect;
			Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * w, (p.y / Screen.height * 2 - 1) * h, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z), w = h * aspect;
			return new Vector3((l.x / w + 1) / 2 * Screen.width, (l.y / h + 1) / 2 * Screen.height, l.z);
		}

		internal bool Sees(Vector3 p)
		{
			Vector3 s = WorldToScreenPoint(p);
			return s.z >= nearClipPlane && s.z <= farClipPlane && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
		}
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool loop, isPlaying;
		/// <summary>Stand-in state: how often Play was called.</summary>
		public int timesPlayed;
		public void Play() { isPlaying = true; timesPlayed++; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AnimationClip : Object { }

	public class Animation : Behaviour
	{
		public bool isPlaying;
		/// <summary>Stand-in state: how often Play was called.</summary>
		public int timesPlayed;
		/// <summary>Stand-in state: the clip named last.</summary>
		public string lastPlayed;
		public bool Play() { return Play(null); }
		/// <summary>
		/// Always returns true, unlike Unity, which returns false when the clip can't be played.
		/// </summary>
		public bool Play(string name) { isPlaying = true; timesPlayed++; lastPlayed = name; return true; }
		public void Stop() { isPlaying = false; }
	}
}
