using UnityEngine;
using Xunit;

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
		Assert.Equal(new[] { "Green", "Red", "Red" }, Lights(junction));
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
		Assert.False(junction.enabled);
	}

	static string[] Lights(TrafficJunction junction)
	{
		return System.Array.ConvertAll(junction.trafficSignals, s => s.GetComponent<tk2dSprite>().spriteName);
	}

	static int[] Layers(TrafficJunction junction)
	{
		return System.Array.ConvertAll(junction.trafficSignals, s => s.gameObject.layer);
	}
}
