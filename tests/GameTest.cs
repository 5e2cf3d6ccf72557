// The base of every test: a fresh engine with example/'s scenes, and the player's ways in.
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	protected GameTest()
	{
		Engine.Reset();
		Menus.Register();
		SettingsControl.IsDemo = false;
	}

	/// <summary>A command as typed to example/ (click, touch, enter, wait...).</summary>
	protected static void Run(params string[] commands)
	{
		foreach (var command in commands) Host.Run(command);
	}

	/// <summary>A scene of the test's own objects, woken once all are wired, as a scene load does.</summary>
	protected static void Scene(System.Action build)
	{
		Engine.RegisterScene("test", build);
		Load("test");
	}

	protected static void Load(string scene)
	{
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	/// <summary>The named object, active ones first.</summary>
	protected static GameObject Find(string name)
	{
		return GameObject.Find(name) ?? Engine.Objects.First(g => g.name == name);
	}

	protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

	protected static string SpriteOf(string name)
	{
		var go = Find(name);
		return go.GetComponent<UISprite>()?.spriteName ?? go.GetComponent<tk2dSprite>().spriteName;
	}

	protected static bool Active(string name) { return Find(name).activeInHierarchy; }
}
