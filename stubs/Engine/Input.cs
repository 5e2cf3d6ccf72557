// Stand-in for the Unity engine's Input and Screen. The host sets them before a frame; per-frame states clear after it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Escape }
	public enum ScreenOrientation { Unknown, LandscapeLeft }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> fingers = new List<Touch>();
		static readonly HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition;
		public static Vector3 acceleration;

		public static Touch[] touches { get { return fingers.ToArray(); } }
		public static int touchCount { get { return fingers.Count; } }
		/// <summary>
		/// A button name that is not set up in the input settings gives false here, from both
		/// GetButtonDown and GetButtonUp, unlike Unity, which throws an ArgumentException.
		/// </summary>
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		/// <summary>The button goes down (or up) this frame.</summary>
		public static void SetButton(string buttonName, bool pressed) { (pressed ? down : up).Add(buttonName); }
		/// <summary>The key goes up this frame.</summary>
		public static void SetKeyUp(KeyCode key) { keysUp.Add(key); }

		/// <summary>A finger begins, moves, rests or ends; it stays in touches until it ends.</summary>
		public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = fingers.FindIndex(t => t.fingerId == fingerId);
			Vector2 delta = i < 0 ? new Vector2(0, 0) : position - fingers[i].position;
			var touch = new Touch { fingerId = fingerId, position = position, deltaPosition = delta, phase = phase };
			if (i < 0) fingers.Add(touch); else fingers[i] = touch;
		}

		internal static void EndFrame()
		{
			down.Clear(); up.Clear(); keysUp.Clear();
			fingers.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < fingers.Count; i++)
				fingers[i] = new Touch { fingerId = fingers[i].fingerId, position = fingers[i].position, phase = TouchPhase.Stationary };
		}

		internal static void Reset()
		{
			EndFrame();
			fingers.Clear();
			mousePosition = acceleration = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are writable fields fixed at 1024 by 768 unless code changes them, whereas Unity's
		/// Screen.width and Screen.height are read-only and report the actual display.
		/// </summary>
		public static int width = 1024, height = 768;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}
}
