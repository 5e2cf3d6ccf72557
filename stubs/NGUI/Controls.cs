// Stand-in for NGUI's controls and NGUITools: button messages, the slider, and activation.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	// NGUI delivers a tap to the touched object as OnPress(true), OnPress(false), then OnClick.
	void OnPress(bool isPressed)
	{
		if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send();
	}

	void OnClick()
	{
		if (trigger == Trigger.OnClick) Send();
	}

	void Send()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
			(target ?? gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	public float sliderValue;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	/// <summary>The player moves the thumb to value; the receiver is told.</summary>
	public void Slide(float value)
	{
		sliderValue = Mathf.Clamp01(value);
		if (eventReceiver) eventReceiver.SendMessage(functionName, sliderValue, SendMessageOptions.DontRequireReceiver);
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go) go.SetActive(state);
	}
}
