// Stand-in for 2D Toolkit's sprites: a sprite shows one name of its collection; nothing is drawn.
using System;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	/// <summary>The names of the sprite collection, in order.</summary>
	public string[] collection = new string[0];
	public int spriteId;

	public string spriteName { get { return spriteId >= 0 && spriteId < collection.Length ? collection[spriteId] : null; } }

	public void SetSprite(string name)
	{
		int id = Array.IndexOf(collection, name);
		if (id < 0) Debug.LogError("tk2dSprite " + this.name + ": no sprite named " + name);
		else spriteId = id;
	}
}

public class tk2dAnimatedSprite : tk2dSprite
{
	// Nothing is drawn, so there are no frames to run.
	public void Play() { }
}
