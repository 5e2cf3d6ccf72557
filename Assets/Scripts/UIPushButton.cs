/*
 * Switches a target sprite between a normal and a pressed name.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("UI/Push Button")]
public class UIPushButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string pressedSprite;

	bool isPushed = false;

	void OnEnable ()
	{
		if (target != null)
		{
			target.spriteName = isPushed ? pressedSprite : normalSprite;
		}
	}

	void Start ()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UISprite>();
		}
	}

	public void Push (bool pushed)
	{
		// The state is recorded even while the component is disabled, so OnEnable shows the right
		// sprite later.
		isPushed = pushed;
		if (enabled && target != null)
		{
			target.spriteName = pushed ? pressedSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}
}
