// Helpers the scene builders use to make objects; art is left blank.
using UnityEngine;

public static class Build
{
	/// <summary>
	/// The parent is set first, then local position, rotation and scale, so x, y and z are offsets
	/// from the parent; a null parent leaves the object at the scene root. Activation is applied
	/// last.
	/// </summary>
	public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// A chainable shorthand for AddComponent; the new() constraint limits it to components with a
	/// parameterless constructor.
	/// </summary>
	public static T Add<T>(this GameObject go) where T : Component, new() { return go.AddComponent<T>(); }

	public static UISprite Sprite(string name, GameObject parent, string spriteName, float x = 0, float y = 0)
	{
		var sprite = Obj(name, parent, x, y).Add<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static UILabel Label(string name, GameObject parent, string text = "", float x = 0, float y = 0)
	{
		var label = Obj(name, parent, x, y).Add<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>A tappable object: a collider and a message to target (or itself).</summary>
	public static GameObject Button(string name, GameObject parent, GameObject target, string function, float x = 0, float y = 0, bool active = true)
	{
		var go = Obj(name, parent, x, y, 0, active);
		// The collider gives the object a surface for touches to hit.
		go.Add<BoxCollider>();
		Message(go, target, function);
		return go;
	}

	/// <summary>
	/// Defaults to a click; Menus passes OnPress and OnRelease to put two messages on one object.
	/// </summary>
	public static UIButtonMessage Message(GameObject go, GameObject target, string function, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		var message = go.Add<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		message.trigger = trigger;
		return message;
	}

	/// <summary>A button whose face is a UISprite on the button itself.</summary>
	public static UISprite SpriteButton(string name, GameObject parent, GameObject target, string function, string spriteName, float x = 0, float y = 0)
	{
		var sprite = Button(name, parent, target, function, x, y).Add<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static tk2dSprite Tk(string name, GameObject parent, params string[] collection)
	{
		var go = Obj(name, parent);
		go.Add<MeshRenderer>();
		var sprite = go.Add<tk2dSprite>();
		sprite.collection = collection;
		return sprite;
	}

	public static string[] Numbers(int from, int to)
	{
		// Both ends are inclusive: Numbers(1, 13) gives the 13 names "1" to "13", and to equal to
		// from - 1 gives an empty array.
		var names = new string[to - from + 1];
		for (int i = 0; i < names.Length; i++) names[i] = (from + i).ToString();
		return names;
	}

	public static Camera Camera(GameObject parent, float orthographicSize, bool main = true)
	{
		var go = Obj("Camera", parent);
		// Only a main camera gets the MainCamera tag; the store prefab's camera passes false.
		if (main) go.tag = "MainCamera";
		var camera = go.Add<Camera>();
		camera.orthographicSize = orthographicSize;
		return camera;
	}

	/// <summary>A UI root whose unit is a screen pixel for a camera of that size at its origin.</summary>
	public static GameObject UIRoot(string name, GameObject parent, float orthographicSize)
	{
		var root = Obj(name, parent);
		// A camera of size s spans 2s world units over Screen.height pixels. With size 10 and a
		// 720-pixel screen the scale is 20 / 720, so a local y of 340 lands 340 pixels above the
		// centre.
		root.transform.localScale = Vector3.one * (2 * orthographicSize / Screen.height);
		root.Add<UIPanel>();
		return root;
	}

	public static void Manager()
	{
		// Adds a manager only while AdAndIAPManager.manager tests false.
		if (!AdAndIAPManager.manager) Obj("AdAndIAPManager", null).Add<AdAndIAPManager>();
	}
}
