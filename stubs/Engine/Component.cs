// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: the shortcuts, messages, Invoke and print.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;

		internal virtual void Attach(GameObject go)
		{
			owner = go;
			destroyed = false;
			go.components.Add(this);
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get { return on; }
			set { if (on != value) { on = value; Engine.Wake(gameObject); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started, live;

		internal override void Attach(GameObject go)
		{
			awake = started = live = false;
			base.Attach(go);
		}

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time)); }

		// The scripts start plain methods by name; they run to the end at once.
		public void StartCoroutine(string methodName) { Engine.Call(this, methodName, null, false); }

		public static void print(object message) { Debug.Log(message); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message)
		{
			// Unlike Unity's Debug.LogError, this one also adds the message to Engine.errors and
			// writes it to standard error.
			Engine.errors.Add(message.ToString());
			Console.Error.WriteLine(message);
		}
	}
}
