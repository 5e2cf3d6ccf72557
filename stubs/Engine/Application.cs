// Stand-in for the Unity engine's Application, Resources, PlayerPrefs, TextAsset and Gizmos.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		// Both replace the scene at the end of the frame.
		public static void LoadLevel(string name) { Engine.nextScene = name; }
		public static void LoadLevelAsync(string name) { Engine.nextScene = name; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.Load(path); }

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in Engine.resources.Where(r => r.Value == assetToUnload).Select(r => r.Key).ToArray())
				Engine.resources.Remove(key);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public static class Gizmos
	{
		// Gizmos are drawn only in the editor.
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// Typed values kept in memory and, once a file is named, saved to it.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		/// <summary>Keeps the preferences in this file (null: in memory only), loading what it holds.</summary>
		public static void Open(string path)
		{
			values.Clear();
			file = path;
			if (path == null || !File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path))
			{
				var p = line.Split('\t');
				if (p.Length != 3) continue;
				values[p[0]] = p[1] == "int" ? int.Parse(p[2]) : p[1] == "float" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
			}
		}

		static T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			if (file == null) return;
			File.WriteAllLines(file, values.Select(v => v.Key + "\t" + (v.Value is int ? "int" : v.Value is float ? "float" : "string") + "\t"
				+ (v.Value is float f ? f.ToString(CultureInfo.InvariantCulture) : v.Value.ToString().Replace('\t', ' ').Replace('\n', ' '))));
		}
	}
}
