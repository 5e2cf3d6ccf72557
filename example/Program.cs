// The host's part: loads the first scene, then runs each command typed on standard input (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// The value after "--prefs" names the prefs file. If the flag is absent or is the last
		// argument, "player.prefs" is used instead: {"--prefs", "a.prefs"} opens a.prefs, while
		// {"--prefs"} alone falls back.
		int option = Array.IndexOf(args, "--prefs");
		PlayerPrefs.Open(option >= 0 && option + 1 < args.Length ? args[option + 1] : "player.prefs");
		Menus.Register();
		Engine.LoadScene("splash");
		// Stays false when input holds only blank or "#" lines, or none at all. In that case the
		// loop after input ends runs frames until the splash has loaded the main menu.
		bool typed = false;
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// The line is already trimmed, so an indented "#" line is a comment too. Skipped lines
			// do not count as typed.
			if (line.Length == 0 || line.StartsWith("#")) continue;
			typed = true;
			Console.WriteLine("> " + line);
			// A bad command, such as a missing word, an unparsable number or an unknown enum name,
			// throws. The error is reported on standard error and reading goes on.
			try { Host.Run(line); }
			catch (Exception e) { Console.Error.WriteLine("command failed: " + e.Message); }
		}
		// With no input the splash plays until it loads the main menu.
		while (!typed && Application.loadedLevelName != "mainMenu") Engine.Frame();
		return 0;
	}
}

public static class Host
{
	/// <summary>
	/// Uses the invariant culture, so "0.5" means a half on any system locale. Bad text throws
	/// FormatException, which Main catches.
	/// </summary>
	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	/// <summary>Runs one command, then one frame (wait runs its seconds).</summary>
	public static void Run(string command)
	{
		string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Everything after the first word, rejoined with single spaces. "click Play   Button"
		// gives "Play Button".
		string name = string.Join(" ", w.Skip(1));
		// The command needs at least one word. Main only passes trimmed, non-empty lines.
		switch (w[0])
		{
			case "load": Application.LoadLevel(name); break;
			case "click": Tap(Active(name)); break;
			case "mouse":
				Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
				// "mouse x y move" only moves the pointer. "down" presses Fire1, and any other
				// word releases it.
				if (w[3] != "move") Input.SetButton("Fire1", w[3] == "down");
				break;
			case "touch": Input.SetTouch(int.Parse(w[1]), new Vector2(Number(w[2]), Number(w[3])), Enum.Parse<TouchPhase>(w[4], true)); break;
			case "tilt": Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3])); break;
			case "key": Input.SetKeyUp(Enum.Parse<KeyCode>(name, true)); break;
			case "slide":
				var slider = Active(w[1]);
				if (Tappable(slider)) slider.GetComponent<UISlider>().Slide(Number(w[2]));
				break;
			// Engine.Run runs its own frames, so no extra frame follows.
			case "wait": Engine.Run(Number(w[1])); return;
			case "enter":
			// Both use the vehicle's first four points, PP1 to PP4.
			case "leave": Park(name, w[0] == "enter", 4); break;
			case "hit": Hit(int.Parse(w[1]), Number(w[2])); break;
			case "background": Engine.ApplicationPause(w[1] == "on"); break;
			// "show", "pref" and unknown commands return before the frame, so they take no game
			// time.
			case "show": Console.WriteLine(Describe(name)); return;
			case "pref": Console.WriteLine(name + " = " + Pref(name)); return;
			default: Console.WriteLine("unknown command: " + w[0]); return;
		}
		// Effects queued for a frame's end, such as a level load, happen here.
		Engine.Frame();
	}

	// A tap lands on a collider, so an active object with one comes first.
	static GameObject Active(string name)
	{
		// Engine.Objects holds inactive objects too, hence the activity check. GameObject.Find,
		// the fallback, takes an active object without a collider. If neither matches, it throws.
		return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && g.collider != null) ?? GameObject.Find(name)
			?? throw new ArgumentException("no active object named " + name);
	}

	static bool Tappable(GameObject go)
	{
		// Only a disabled collider blocks a tap. An object with no collider still takes one.
		if (go.collider == null || go.collider.enabled) return true;
		Console.WriteLine(go.name + " does not take taps now");
		return false;
	}

	/// <summary>A tap as NGUI delivers it: press, release, click.</summary>
	public static void Tap(GameObject go)
	{
		if (!Tappable(go)) return;
		// DontRequireReceiver keeps objects without these handlers from logging an error.
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The player vehicle's first points PP1.. enter or leave the named parking spot's trigger; entering,
	/// the vehicle stands on the spot, as no physics drives it there.</summary>
	public static void Park(string spot, bool enter, int points)
	{
		// Looks the spot up among the children of the active "ParkingSpots" object. A missing spot
		// throws NullReferenceException, which Main reports.
		var trigger = GameObject.Find("ParkingSpots").transform.Find(spot).gameObject;
		var vehicle = GameObject.FindWithTag("PlayerVehicle");
		Vector3 p = trigger.transform.position;
		// Keeps the vehicle's height and sets only x and z to the spot's.
		if (enter) vehicle.transform.position = new Vector3(p.x, vehicle.transform.position.y, p.z);
		for (int i = 1; i <= points; i++) Engine.Trigger(trigger, vehicle.transform.Find("PP" + i).collider, enter);
	}

	/// <summary>The player vehicle hits an object on that layer at that relative speed.</summary>
	public static void Hit(int layer, float speed)
	{
		var obstacle = new GameObject("Obstacle") { layer = layer };
		obstacle.AddComponent<Rigidbody>();
		// The relative velocity lies along x, so "hit 8 5" collides at (5, 0, 0) with a layer-8
		// obstacle.
		Engine.Collide(GameObject.FindWithTag("PlayerVehicle"), new Collision(obstacle.AddComponent<BoxCollider>(), new Vector3(speed, 0, 0)));
		UnityEngine.Object.Destroy(obstacle);
	}

	public static string Describe(string name)
	{
		// Splits at the first slash only. "Menu/Title/Label" finds Menu, preferring an active one,
		// then its descendant "Title/Label" through transform.Find.
		string[] path = name.Split('/', 2);
		var go = Engine.Objects.FirstOrDefault(g => g.name == path[0] && g.activeInHierarchy) ?? Engine.Objects.FirstOrDefault(g => g.name == path[0]);
		if (go != null && path.Length > 1) go = go.transform.Find(path[1])?.gameObject;
		if (go == null) return name + ": not in the scene";
		string text = name + ": " + (go.activeInHierarchy ? "active" : "inactive");
		if (go.GetComponent<UILabel>() is UILabel label) text += ", text \"" + label.text + "\"" + (label.enabled ? "" : " (hidden)");
		if (go.GetComponent<UISprite>() is UISprite sprite) text += ", sprite " + sprite.spriteName + (sprite.enabled ? "" : " (hidden)");
		if (go.GetComponent<tk2dSprite>() is tk2dSprite tk) text += ", sprite " + tk.spriteName;
		if (go.renderer is Renderer r) text += ", renderer " + (r.enabled ? "on" : "off") + (r.material ? " " + r.material.name : "");
		if (go.collider is Collider c && !c.enabled) text += ", collider off";
		text += ", at " + Vector(go.transform.position);
		float angle = go.transform.localEulerAngles.z, yaw = go.transform.localEulerAngles.y;
		// Angles above 180 print as negative: 350 shows as "turned -10".
		if (angle != 0) text += string.Format(CultureInfo.InvariantCulture, ", turned {0:F0}", angle > 180 ? angle - 360 : angle);
		if (yaw != 0) text += string.Format(CultureInfo.InvariantCulture, ", turned about y {0:F0}", yaw > 180 ? yaw - 360 : yaw);
		if (go.rigidbody is Rigidbody body) text += ", velocity " + Vector(body.velocity);
		if (go.GetComponent<AudioSource>() is AudioSource audio)
			text += string.Format(CultureInfo.InvariantCulture, ", sound {0} {1}, pitch {2:F2}, volume {3:F2}",
				audio.clip ? audio.clip.name : "(none)", audio.isPlaying ? "playing" : "stopped", audio.pitch, audio.volume);
		if (Camera.mainCamera is Camera cam)
		{
			Vector3 p = cam.WorldToScreenPoint(go.transform.position);
			text += string.Format(CultureInfo.InvariantCulture, ", screen ({0:F0}, {1:F0})", p.x, p.y);
		}
		return text + ", layer " + go.layer;
	}

	static string Vector(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z); }

	static string Pref(string key)
	{
		// Tries each type in turn, because the PlayerPrefs shown return the default when the
		// stored value has another type. For an int 3, the string lookup gives null, the float
		// lookup gives NaN, and GetInt gives "3".
		if (!PlayerPrefs.HasKey(key)) return "(none)";
		string text = PlayerPrefs.GetString(key, null);
		if (text != null) return text;
		float f = PlayerPrefs.GetFloat(key, float.NaN);
		return float.IsNaN(f) ? PlayerPrefs.GetInt(key).ToString() : f.ToString(CultureInfo.InvariantCulture);
	}
}
