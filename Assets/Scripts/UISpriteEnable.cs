/*
 * Shows one of two sprite names on a target sprite, set by Enable and Disable messages. IsEnabled
 * reports which of the two came last.
 */
using UnityEngine;

[AddComponentMenu("UI/Sprite Enable")]
[ExecuteInEditMode]
public class UISpriteEnable : MonoBehaviour
{
	public UISprite target;
	public string enabledSprite;
	public string disabledSprite;
	
	/// <summary>
	/// This private field hides MonoBehaviour.enabled. It tracks only the Enable and Disable
	/// messages, not whether the component is active.
	/// </summary>
	private bool enabled = false;

	public bool IsEnabled
	{
		get { return enabled; }
	}
	
	void OnEnable ()
	{
	}

	void Start ()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UISprite>();
		}
	}

	void OnDisable ()
	{
	}
	
	void Enable () {
		enabled = true;
		if (target != null)
		{
			target.spriteName = enabledSprite;
			target.MakePixelPerfect();
		}
	}
	
	void Disable () {
		enabled = false;
		if (target != null)
		{
			target.spriteName = disabledSprite;
			target.MakePixelPerfect();
		}
	}
}
