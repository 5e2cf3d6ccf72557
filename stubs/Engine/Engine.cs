// Stand-in for the Unity engine's player loop. Its public members are the host surface that example/ and the
// tests use: register scenes and resources, run frames, report contacts, reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float due;
			public Invocation(MonoBehaviour target, string method, float due) { this.target = target; this.method = method; this.due = due; }
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly HashSet<Renderer> seen = new HashSet<Renderer>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static int building;
		internal static string nextScene;

		/// <summary>Seconds of one frame; one fixed step runs per frame.</summary>
		public static float frameTime = 0.02f;
		/// <summary>Errors and script exceptions logged so far.</summary>
		public static readonly List<string> errors = new List<string>();
		/// <summary>Set when the game asks to quit.</summary>
		public static bool quit;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterResource(string path, Func<Object> make) { makers[path] = make; }

		/// <summary>A fresh engine: no objects, time 0, no input, fresh player prefs in memory.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray()) Kill(go);
			objects.Clear(); invokes.Clear(); destroys.Clear(); resources.Clear(); seen.Clear(); errors.Clear();
			scenes.Clear(); makers.Clear();
			nextScene = null; quit = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Open(null);
			AudioListener.volume = 1;
		}

		/// <summary>Every object of the scene, active or not.</summary>
		public static GameObject[] Objects { get { return objects.ToArray(); } }

		internal static IEnumerable<GameObject> Live() { return objects.Where(g => g.activeInHierarchy); }

		internal static Object Load(string path)
		{
			if (resources.TryGetValue(path, out var r)) return r;
			if (!makers.TryGetValue(path, out var make)) return null;
			building++;
			try { r = make(); }
			finally { building--; }
			if (r is GameObject go)
				foreach (var t in go.transform.Tree()) { t.gameObject.asset = true; objects.Remove(t.gameObject); }
			if (r != null && r.name == null) r.name = path.Substring(path.LastIndexOf('/') + 1);
			return resources[path] = r;
		}

		/// <summary>Replaces the scene now: its objects go, the registered builder runs, then everything wakes.</summary>
		public static void LoadScene(string name)
		{
			nextScene = null;
			foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep).ToArray()) Kill(go);
			invokes.RemoveAll(c => !c.target);
			Application.loadedLevelName = name;
			Time.levelLoad = Time.time;
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("no scene named " + name); return; }
			int first = objects.Count;
			building++;
			try { build(); }
			finally { building--; }
			foreach (var go in objects.Skip(first).ToArray()) if (go.transform.parent == null) Wake(go);
			Console.WriteLine("[scene] " + name);
		}

		// Awake and OnEnable on what has just become live; OnDisable on what has stopped being live.
		internal static void Wake(GameObject root)
		{
			if (building > 0 || root.asset || root.destroyed) return;
			foreach (var t in root.transform.Tree())
			{
				bool active = t.gameObject.activeInHierarchy;
				foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
				{
					if (active && !mb.awake) { mb.awake = true; Call(mb, "Awake", null, false); }
					bool on = active && mb.enabled && !mb.destroyed;
					if (on == mb.live) continue;
					mb.live = on;
					Call(mb, on ? "OnEnable" : "OnDisable", null, false);
				}
			}
		}

		/// <summary>Runs one frame: Start, one fixed step, Update, due invokes, LateUpdate, visibility, then
		/// destroys and a scene load at its end.</summary>
		public static void Frame()
		{
			Time.Advance(frameTime);
			for (int pass = 0; pass < 10; pass++)
			{
				var waiting = Behaviours().Where(mb => !mb.started).ToArray();
				if (waiting.Length == 0) break;
				foreach (var mb in waiting) if (mb.live && !mb.started) { mb.started = true; Call(mb, "Start", null, false); }
			}
			if (Time.deltaTime > 0) Each("FixedUpdate");
			Each("Update");
			foreach (var call in invokes.Where(c => c.due <= Time.time).ToArray())
			{
				invokes.Remove(call);
				if (call.target) Call(call.target, call.method, null, false);
			}
			Each("LateUpdate");
			Camera cam = Camera.mainCamera;
			if (cam)
				foreach (var r in Live().SelectMany(g => g.components.OfType<Renderer>()).ToArray())
					if (r.enabled && !seen.Contains(r) && cam.Sees(r.transform.position))
					{
						seen.Add(r);
						Send(new[] { r.gameObject }, "OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
					}
			foreach (var d in destroys.Where(d => d.due <= Time.time).ToArray())
			{
				destroys.Remove(d);
				if (d.obj is GameObject go) Kill(go);
				else if (d.obj is Component c && !c.destroyed) Remove(c);
			}
			Input.EndFrame();
			if (nextScene != null) LoadScene(nextScene);
		}

		/// <summary>Runs frames for that many seconds of unscaled time.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f && !quit; t += frameTime) Frame();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(mb => mb.live).ToArray();
		}

		static void Each(string method)
		{
			foreach (var mb in Behaviours()) if (mb.started && mb.live) Call(mb, method, null, false);
		}

		static void Kill(GameObject root)
		{
			if (root.destroyed) return;
			root.SetActive(false);
			root.transform.parent?.children.Remove(root.transform);
			foreach (var t in root.transform.Tree().ToArray())
			{
				foreach (var c in t.gameObject.components) c.destroyed = true;
				t.gameObject.destroyed = true;
				objects.Remove(t.gameObject);
			}
		}

		static void Remove(Component c)
		{
			if (c is MonoBehaviour mb && mb.live) { mb.live = false; Call(mb, "OnDisable", null, false); }
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		/// <summary>The trigger of target reports other entering or leaving it, if that trigger is enabled.</summary>
		public static void Trigger(GameObject target, Collider other, bool enter)
		{
			Collider trigger = target.collider;
			if (trigger && trigger.enabled)
				Send(new[] { target }, enter ? "OnTriggerEnter" : "OnTriggerExit", other, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>target collides with collision.gameObject: OnCollisionEnter, then OnCollisionStay.</summary>
		public static void Collide(GameObject target, Collision collision)
		{
			Send(new[] { target }, "OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
			Send(new[] { target }, "OnCollisionStay", collision, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void ApplicationPause(bool paused)
		{
			Send(Live().ToArray(), "OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Send(IEnumerable<GameObject> targets, string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var go in targets.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
					received |= Call(mb, method, value, value != null);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver");
		}

		// Calls a method by name, private or public, with the argument when it takes one.
		internal static bool Call(MonoBehaviour target, string method, object value, bool hasValue)
		{
			var m = Find(target.GetType(), method, hasValue);
			if (m == null) return false;
			try
			{
				var parameters = m.GetParameters();
				m.Invoke(target, parameters.Length == 0 ? null : new[] { value ?? (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		static MethodInfo Find(Type type, string name, bool hasValue)
		{
			var key = (type, name, hasValue);
			if (methods.TryGetValue(key, out var found)) return found;
			MethodInfo best = null;
			for (var t = type; t != null && best == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && (best == null || m.GetParameters().Length == (hasValue ? 1 : 0)))
						best = m;
			return methods[key] = best;
		}
	}
}
