// Stand-in for the game engine's scene and player loop (UnityEngine): the objects of the loaded
// level, their messages, coroutines, Instantiate/Destroy and level loading. The host and tests
// drive it through the World members marked "host side". Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal float waitUntil;
		internal int waitFrame;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class World
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> pendingDestroys = new List<Object>();
		static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static string pendingLevel;
		internal static int frame;
		static bool building, prefabMode;

		/// <summary>Host side: the name of the level loaded last.</summary>
		public static string loadedLevel;
		/// <summary>Host side: told of each level load, after its objects woke.</summary>
		public static event Action<string> LevelLoaded;

		/// <summary>Host side: empties the world and the engine's static state (for tests).</summary>
		public static void Reset()
		{
			objects.Clear(); live.Clear(); coroutines.Clear(); pendingDestroys.Clear();
			levels.Clear(); pendingLevel = null; loadedLevel = null; frame = 0; building = prefabMode = false;
			LevelLoaded = null;
			Physics.Reset(); Time.Reset(); Input.Reset(); Application.Reset();
		}

		/// <summary>Host side: registers the builder of a level name.</summary>
		public static void RegisterLevel(string name, Action builder) { levels[name] = builder; }

		/// <summary>Host side: builds objects as the engine loads them: Awake runs after build ends,
		/// once every field is set.</summary>
		public static void Build(Action builder)
		{
			bool outer = building;
			building = true;
			try { builder(); } finally { building = outer; }
			if (!outer) WakePending();
		}

		/// <summary>Host side: objects made inside are prefabs: kept out of the scene.</summary>
		public static T Prefab<T>(Func<T> maker)
		{
			bool outer = prefabMode;
			prefabMode = true;
			try { return maker(); } finally { prefabMode = outer; }
		}

		/// <summary>Host side: loads a level now, as LoadLevel does at the end of a frame.</summary>
		public static void LoadLevelNow(string name)
		{
			Action builder;
			if (!levels.TryGetValue(name, out builder)) throw new InvalidOperationException("no level named " + name);
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList())
				if (g.inScene) DestroyNow(g); else foreach (GameObject h in Hierarchy(g)) objects.Remove(h);
			coroutines.RemoveAll(c => c.owner.destroyed);
			pendingDestroys.Clear();
			List<GameObject> keep = Scene().Where(g => g.kept).ToList();
			loadedLevel = name;
			Build(builder);
			// The level index passed is always 0, unlike Unity, which passes the loaded level's
			// index.
			foreach (GameObject g in keep) if (!g.destroyed) Send(g, "OnLevelWasLoaded", 0, true, false);
			if (LevelLoaded != null) LevelLoaded(name);
		}

		internal static void LoadLevel(string name)
		{
			if (!levels.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			pendingLevel = name;
		}

		internal static void Register(GameObject g)
		{
			g.inScene = !prefabMode;
			g.awoken = g.inScene && !building;
			objects.Add(g);
		}

		// The scene's components in the order they came, looked through each frame.
		static List<Component> live = new List<Component>();
		internal static void Added(Component c)
		{
			if (c.go.inScene) live.Add(c);
			if (c is MonoBehaviour && c.go.awoken && c.go.inScene && c.go.activeInHierarchy) Wake((MonoBehaviour)c);
		}

		/// <summary>Active objects of the scene, prefabs and destroyed ones left out.</summary>
		public static IEnumerable<GameObject> Scene() { return objects.Where(g => g.inScene && !g.destroyed && g.activeInHierarchy); }
		internal static IEnumerable<T> Active<T>() where T : Component { return live.OfType<T>().Where(c => !c.destroyed && c.go.activeInHierarchy); }

		static IEnumerable<GameObject> Hierarchy(GameObject g) { return new[] { g }.Concat(g.transform.children.SelectMany(c => Hierarchy(c.gameObject))); }

		internal static void SetActive(GameObject g, bool value)
		{
			if (g.activeSelf == value) return;
			g.activeSelf = value;
			if (!g.inScene) return;
			if (value) { if (!building) WakeHierarchy(g); }
			else foreach (GameObject h in Hierarchy(g)) coroutines.RemoveAll(c => c.owner.go == h);
		}

		/// <summary>Host side: the project's script execution order: when a level's objects wake,
		/// behaviours of these types wake first, in this order; the rest follow in creation order.</summary>
		public static Type[] executionOrder = new Type[0];

		static void WakePending()
		{
			List<GameObject> list = objects.Where(g => g.inScene && !g.awoken && !g.destroyed && g.activeInHierarchy).ToList();
			foreach (MonoBehaviour b in list.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => Array.IndexOf(executionOrder, b.GetType()) >= 0).OrderBy(b => Array.IndexOf(executionOrder, b.GetType())).ToList()) Wake(b);
			foreach (GameObject g in list) WakeObject(g);
		}
		static void WakeHierarchy(GameObject root)
		{
			foreach (GameObject g in Hierarchy(root).ToList()) if (!g.awoken && g.activeInHierarchy) WakeObject(g);
		}
		static void WakeObject(GameObject g)
		{
			g.awoken = true;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Wake(b);
		}
		static void Wake(MonoBehaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			// Wake sends only Awake, while Unity sends OnEnable right after it to enabled
			// behaviours.
			Invoke(b, "Awake", null, false);
		}

		// ---- messages ----

		static Dictionary<Tuple<Type, string, bool>, MethodInfo> methods = new Dictionary<Tuple<Type, string, bool>, MethodInfo>();
		static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			Tuple<Type, string, bool> key = Tuple.Create(type, name, withArg);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) methods[key] = m = LookUp(type, name, withArg);
			return m;
		}
		static MethodInfo LookUp(Type t, string name, bool withArg)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] found = t.GetMethods(flags | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				MethodInfo best = found.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? found.FirstOrDefault();
				if (best != null) return best;
			}
			return null;
		}

		/// <summary>Calls the method by name; returns its result, or null when there is none.</summary>
		internal static object Invoke(MonoBehaviour b, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(b.GetType(), name, withArg);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			// As the engine does, a script's exception is logged and the frame goes on.
			try
			{
				if (ps.Length == 0) return Call(m)(b);
				return m.Invoke(b, new[] { Coerce(arg, ps[0].ParameterType) });
			}
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
			catch (Exception e) { Debug.LogError(e); }
			return null;
		}

		static Dictionary<MethodInfo, Func<object, object>> calls = new Dictionary<MethodInfo, Func<object, object>>();
		static Func<object, object> Call(MethodInfo m)
		{
			Func<object, object> f;
			if (calls.TryGetValue(m, out f)) return f;
			ParameterExpression self = Expression.Parameter(typeof(object));
			Expression call = Expression.Call(Expression.Convert(self, m.DeclaringType), m);
			Expression body = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : Expression.Convert(call, typeof(object));
			return calls[m] = Expression.Lambda<Func<object, object>>(body, self).Compile();
		}

		static object Coerce(object arg, Type t)
		{
			if (arg == null || t.IsInstanceOfType(arg)) return arg;
			if (arg is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(arg, t);
			return arg;
		}

		internal static void Send(GameObject g, string name, object arg, bool withArg) { Send(g, name, arg, withArg, true); }
		internal static void Send(GameObject g, string name, object arg, bool withArg, bool requireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
			{
				if (b.destroyed || FindMethod(b.GetType(), name, withArg) == null) continue;
				received = true;
				object result = Invoke(b, name, arg, withArg);
				if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, null);
			}
			if (!received && requireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static void Broadcast(string name, bool onlyEnabled)
		{
			foreach (MonoBehaviour b in Active<MonoBehaviour>().ToList())
			{
				if (b.destroyed || !b.go.activeInHierarchy || (onlyEnabled && (!b.enabled || !b.started))) continue;
				Invoke(b, name, null, false);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			// Starting one on an inactive scene object quietly gives a done coroutine here, while
			// Unity logs an error instead.
			if (owner.go.activeInHierarchy || !owner.go.inScene) { coroutines.Add(c); Step(c); }
			else c.done = true;
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && (name == null || c.name == name))) c.done = true;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogError(e); more = false; }
			if (!more) { c.done = true; return; }
			object w = c.routine.Current;
			c.wait = w;
			c.waitFrame = frame + 1;
			if (w is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)w).seconds;
			else if (w is IEnumerator) c.wait = StartCoroutine(c.owner, (IEnumerator)w, null);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.done || c.owner.destroyed || !c.owner.go.activeInHierarchy) return false;
			if (c.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c.wait is WaitForSeconds) return Time.time >= c.waitUntil - 1e-5f;
			if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
			return frame >= c.waitFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList()) if (Ready(c, endOfFrame)) Step(c);
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}

		// ---- Instantiate / Destroy ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).go : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyObject(source, map);
			foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
				CopyFields((Component)pair.Key, (Component)pair.Value, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			if (copy.inScene && copy.activeInHierarchy && !building) WakeHierarchy(copy);
			return original is Component ? map[original] : copy;
		}

		static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.awoken = false;
			map[source] = copy;
			copy.tag = source.tag; copy.layer = source.layer; copy.activeSelf = source.activeSelf;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = copy;
				copy.components.Add(n);
				if (copy.inScene) live.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children.Where(c => !c.destroyed))
			{
				GameObject cc = CopyObject(child.gameObject, map);
				cc.transform.parentT = copy.transform;
				copy.transform.children.Add(cc.transform);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(Transform) && (f.Name == "parentT" || f.Name == "children")) continue;
					if (!engineType && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
					if (f.IsInitOnly) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
			if (engineType && from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : v; }
			Array a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			// Values that are neither arrays nor engine objects, such as lists or serializable
			// class instances, are shared with the original here, while Unity gives the clone its
			// own copies.
			return v;
		}

		internal static void Destroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			pendingDestroys.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject g = obj as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToList()) DestroyNow(c);
				g.destroyed = true;
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				objects.Remove(g);
				return;
			}
			Component comp = (Component)obj;
			MonoBehaviour b = comp as MonoBehaviour;
			// Only OnDestroy is sent, whereas Unity first sends OnDisable to an enabled behaviour
			// on an active object.
			if (b != null && b.awoken) Invoke(b, "OnDestroy", null, false);
			comp.destroyed = true;
			coroutines.RemoveAll(c => c.owner == comp);
			Physics.Removed(comp);
		}

		internal static void DontDestroyOnLoad(Object obj)
		{
			GameObject g = obj is Component ? ((Component)obj).go : obj as GameObject;
			// A child object makes its whole root survive here, while Unity keeps only root
			// objects and warns for others.
			if (g != null) g.transform.root.gameObject.kept = true;
		}

		// ---- the frame ----

		/// <summary>Start for enabled behaviours not yet started, those made meanwhile included, as the
		/// engine does before its FixedUpdate, Update and LateUpdate passes (so before rendering).</summary>
		static void RunStarts()
		{
			List<MonoBehaviour> list;
			while ((list = Active<MonoBehaviour>().Where(b => b.enabled && !b.started).ToList()).Count > 0)
				foreach (MonoBehaviour b in list)
				{
					if (b.destroyed || !b.go.activeInHierarchy || b.started) continue;
					b.started = true;
					object r = Invoke(b, "Start", null, false);
					if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, null);
				}
		}

		/// <summary>Host side: runs one frame in the engine's order.</summary>
		public static void RunFrame()
		{
			frame++;
			Time.BeginFrame();
			RunStarts();
			if (Time.timeScale > 0)
			{
				// One FixedUpdate and one physics step of the frame's deltaTime run per frame
				// here, while Unity runs as many FixedUpdate steps of fixedDeltaTime as the
				// elapsed time needs, possibly none.
				Broadcast("FixedUpdate", true);
				Physics.Step(Time.deltaTime);
			}
			RunStarts();
			Broadcast("Update", true);
			RunCoroutines(false);
			RunStarts();
			Broadcast("LateUpdate", true);
			RunCoroutines(true);
			// Visibility is updated after the end-of-frame coroutines here, while in Unity those
			// resume after rendering, so after OnBecameVisible.
			Renderer.UpdateVisibility();
			// Pending destroys run after the visibility pass, whereas Unity finishes them before
			// rendering.
			List<Object> doomed = pendingDestroys.ToList();
			pendingDestroys.Clear();
			foreach (Object d in doomed) DestroyNow(d);
			live.RemoveAll(c => c.destroyed);
			if (pendingLevel != null)
			{
				string name = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(name);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
