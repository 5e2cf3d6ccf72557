// The base of every test: a fresh engine with example/'s scenes, and the player's ways in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		Menus.Register();
		SettingsControl.IsDemo = false;
	}

	// No script may have thrown or logged an error on the way.
	public void Dispose()
	{
		Assert.Empty(Engine.errors);
	}

	/// <summary>Commands as typed to example/ (click, touch, enter, wait...).</summary>
	protected static void Run(params string[] commands)
	{
		foreach (var command in commands) Host.Run(command);
	}

	/// <summary>What the commands print.</summary>
	protected static string Output(params string[] commands) { return Output(() => Run(commands)); }

	protected static string Output(Action action)
	{
		var writer = new StringWriter();
		var console = Console.Out;
		Console.SetOut(writer);
		try { action(); }
		finally { Console.SetOut(console); }
		return writer.ToString();
	}

	/// <summary>A scene of the test's own objects, woken once all are wired, as a scene load does.</summary>
	protected static void Scene(Action build)
	{
		Engine.RegisterScene("test", build);
		Load("test");
	}

	protected static void Load(string scene)
	{
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	/// <summary>The chapter menu of a player who has seen the walkthrough.</summary>
	protected static void Menu()
	{
		PlayerPrefs.SetInt("SettingsDemoPlayed", 1);
		Load("ChapterMenu");
		Run("wait 0.1");
	}

	/// <summary>A level as the level buttons start it, its briefing dismissed unless asked.</summary>
	protected static void Level(string scene, int level, int pack = 0, bool dismiss = true)
	{
		PlayerPrefs.SetInt("LoadingLevel", level);
		PlayerPrefs.SetInt("LoadedPack", pack);
		PlayerPrefs.SetInt("FromStarterSection", pack == 0 ? 1 : 0);
		if (!PlayerPrefs.HasKey("ControlMode")) PlayerPrefs.SetString("ControlMode", "RightHanded");
		Load(scene);
		while (dismiss && Active("PopUp")) Run("click PopUpOkButton");
	}

	/// <summary>Drives into the spot and waits for the level-over screen.</summary>
	protected static void Finish(string spot)
	{
		Run("enter " + spot, "wait 1.5");
	}

	protected static PlayerVehicle Vehicle { get { return GameObject.FindWithTag("PlayerVehicle").GetComponent<PlayerVehicle>(); } }

	/// <summary>The named object, active ones first.</summary>
	protected static GameObject Find(string name)
	{
		return GameObject.Find(name) ?? Engine.Objects.First(g => g.name == name);
	}

	protected static GameObject Child(string parent, string name) { return Find(parent).transform.Find(name).gameObject; }
	protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

	protected static string SpriteOf(string name) { return SpriteOf(Find(name)); }
	protected static string SpriteOf(GameObject go) { return go.GetComponent<UISprite>()?.spriteName ?? go.GetComponent<tk2dSprite>().spriteName; }

	protected static bool Active(string name) { return Find(name).activeInHierarchy; }
	protected static float ScreenX(string name) { return Camera.mainCamera.WorldToScreenPoint(Find(name).transform.position).x; }
}
