/*
 * Each test either builds a small scene through Scene and Build or loads a level, then advances
 * simulated time with Engine.Run, Engine.Frame or scripted Run commands. It then checks sprite
 * names, layers, transforms and enabled flags. The checks are timed to fall between state changes
 * rather than on them.
 */
using UnityEngine;
using Xunit;

// Traffic lights, waypoint traffic and the small UI behaviours.
public class WorldTests : GameTest
{
	[Fact]
	public void TrafficSignalsCycleStaggeredFiveSecondsApart()
	{
		TrafficJunction junction = null;
		Scene(() =>
		{
			junction = Build.Obj("TrafficJunction", null).Add<TrafficJunction>();
			junction.trafficSignals = new TrafficSignal[3];
			for (int i = 0; i < 3; i++)
				junction.trafficSignals[i] = Build.Tk("Signal" + i, junction.gameObject, "Green", "Red", "Yellow").gameObject.Add<TrafficSignal>();
		});
		Engine.Run(0.1f);
		// The checks bracket each change: the first signal is green at 0.1 s, yellow by 3.1 s and
		// red by 4.1 s, and the second is green by 5.1 s, so the signals take turns in 5 s slots.
		Assert.Equal(new[] { "Green", "Red", "Red" }, Lights(junction));
		// Layers follow the lights, with the green signal on layer 0 and the red ones on 13.
		Assert.Equal(new[] { 0, 13, 13 }, Layers(junction));
		Engine.Run(3);
		Assert.Equal(new[] { "Yellow", "Red", "Red" }, Lights(junction));
		Engine.Run(1);
		Assert.Equal(new[] { "Red", "Red", "Red" }, Lights(junction));
		Engine.Run(1);
		Assert.Equal(new[] { "Red", "Green", "Red" }, Lights(junction));
		Assert.Equal(new[] { 13, 0, 13 }, Layers(junction));
		Engine.Run(5);
		Assert.Equal(new[] { "Red", "Red", "Green" }, Lights(junction));
		// Red for 15 s at a three-signal junction: the first is green again at 19 s.
		Engine.Run(8.5f);
		Assert.Equal("Red", Lights(junction)[0]);
		Engine.Run(1);
		Assert.Equal("Green", Lights(junction)[0]);
		// The junction component ends up disabled even while its signals keep cycling.
		Assert.False(junction.enabled);
	}

	static string[] Lights(TrafficJunction junction)
	{
		// Returns each signal's current sprite name, in the order of the junction's array.
		return System.Array.ConvertAll(junction.trafficSignals, s => s.GetComponent<tk2dSprite>().spriteName);
	}

	static int[] Layers(TrafficJunction junction)
	{
		return System.Array.ConvertAll(junction.trafficSignals, s => s.gameObject.layer);
	}

	[Fact]
	public void WaypointTrafficStartsWhenSeenAndPingPongsAlongItsWaypoints()
	{
		PlayerPrefs.SetInt("LoadingLevel", 3);
		Engine.LoadScene("Chapter_03_911");
		var system = Find("WayPointSystem").GetComponent<WayPointSystem>();
		var subject = Find("WayPointCar").transform;
		// Parked far off at x 100, the car stays put and the system stays disabled; only after it
		// moves to x -4 does the system enable and the car advance in z.
		subject.position = new Vector3(100, 0, -5);
		Run("wait 1");
		Assert.False(system.enabled);
		Assert.Equal(100, subject.position.x);
		subject.position = new Vector3(-4, 0, -5);
		Run("wait 0.5");
		Assert.True(system.enabled);
		Assert.True(subject.position.z > -5);
		float seconds = 0;
		// Steps single frames until the first waypoint changes, capped at 30 simulated seconds;
		// the reversed list that follows shows the route turning back.
		while (system.wayPoints[0].name == "WayPoint1" && seconds < 30) { Engine.Frame(); seconds += Engine.frameTime; }
		Assert.Equal(new[] { "WayPoint4", "WayPoint3", "WayPoint2", "WayPoint1" }, System.Array.ConvertAll(system.wayPoints, w => w.name));
	}

	[Fact]
	public void SettingsButtonsSwapTheirPushedAndEnabledSprites()
	{
		PlayerPrefs.SetString("ControlMode", "RightHanded");
		Menu();
		Run("click SettingsButton");
		Assert.Equal("TAB-P", SpriteOf(Child("ControlsTab", "Face")));
		Assert.Equal("TAB-N", SpriteOf(Child("TutorialsTab", "Face")));
		Assert.Equal("TILT-D", SpriteOf(Child("UseTiltButton", "Face")));
		Assert.False(Find("UseTiltButton").GetComponent<UISpriteEnable>().IsEnabled);
		// Enabling tilt switches its face from TILT-D to TILT-N and the steering wheel's face to
		// WHEEL-D, so the two control modes exclude each other.
		Run("click UseTiltButton");
		Assert.True(Find("UseTiltButton").GetComponent<UISpriteEnable>().IsEnabled);
		Assert.Equal("TILT-N", SpriteOf(Child("UseTiltButton", "Face")));
		Assert.Equal("WHEEL-D", SpriteOf(Child("UseSteeringWheelButton", "Face")));
		Run("click TutorialsTab");
		Assert.Equal("TAB-N", SpriteOf(Child("ControlsTab", "Face")));
		Assert.Equal("TAB-P", SpriteOf(Child("TutorialsTab", "Face")));
		// Pushed while disabled, a tab shows its state once enabled again.
		var tab = Find("AutoRepairTab").GetComponent<UIPushButton>();
		tab.enabled = false;
		tab.Push(true);
		Assert.Equal("TAB-N", SpriteOf(Child("AutoRepairTab", "Face")));
		tab.enabled = true;
		Assert.Equal("TAB-P", SpriteOf(Child("AutoRepairTab", "Face")));
	}

	[Fact]
	public void StretchInverseSpinnerAndTouchLookTurnAndScale()
	{
		Transform inverse = null, look = null;
		Scene(() =>
		{
			var stretch = Build.Obj("Stretch", null).Add<UIStretch>();
			stretch.transform.localScale = new Vector3(1024, 768, 1);
			var child = Build.Obj("Inverse", stretch.gameObject).Add<UIStretchScaleInverse>();
			child.parentStretch = stretch;
			child.parentPanel = stretch.gameObject.Add<UIPanel>();
			inverse = child.transform;
			Build.Obj("Spinner", null).Add<LoadingScreenRotation>();
			look = Build.Obj("Look", null).Add<TouchLook>().transform;
		});
		Run("wait 0.1");
		Assert.Equal(0.75f, inverse.localScale.x, 3);
		Find("Stretch").transform.localScale = new Vector3(2048, 768, 1);
		Screen.width = 2048;
		// The finally block puts Screen.width back to 1024 so that later code sees the default
		// width even if the wait throws.
		try { Run("wait 0.1"); }
		finally { Screen.width = 1024; }
		// Both checks equal 768 divided by the stretch's x scale: 768 / 1024 = 0.75 and 768 / 2048
		// = 0.375, while y stays 1.
		Assert.Equal(0.375f, inverse.localScale.x, 3);
		Assert.Equal(1, inverse.localScale.y);
		float angle = Find("Spinner").transform.localEulerAngles.z;
		Run("wait 0.5");
		// The spinner turns backwards by 15 degrees in 0.5 s, which is 30 degrees per second.
		Assert.Equal(angle - 15, Find("Spinner").transform.localEulerAngles.z, 1);
		// A drag of 10 px in x and 5 px in y turns the look by -1 degree in y and -0.5 degree in
		// x, wrapping to 359 and 359.5.
		Run("touch 0 100 100 began", "touch 0 110 105 moved");
		Assert.Equal(359, look.localEulerAngles.y, 1);
		Assert.Equal(359.5f, look.localEulerAngles.x, 1);
	}
}
