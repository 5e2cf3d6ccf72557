using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
	[Fact]
	public void ParkingSpotCountsThreeOfFourPointsOfAStoppedVehicle()
	{
		PlayerPrefs.SetInt("LoadingLevel", 3);
		Load("Chapter_03_911");
		var spot = Find("Spot4").GetComponent<ParkingSpot>();
		Host.Park("Spot4", true, 2);
		Engine.Frame();
		Assert.False(spot.parked);
		Host.Park("Spot4", true, 3);
		GameObject.FindWithTag("PlayerVehicle").rigidbody.velocity = new Vector3(1, 0, 0);
		Engine.Frame();
		Assert.False(spot.parked);
		GameObject.FindWithTag("PlayerVehicle").rigidbody.velocity = Vector3.zero;
		Engine.Frame();
		Assert.True(spot.parked);
	}

	[Theory]
	[InlineData("Chapter_01_SBD", 1)]
	[InlineData("Chapter_02_NYCD", 2)]
	[InlineData("Chapter_03_911", 3)]
	[InlineData("Chapter_04_LAX", 4)]
	public void ConfigManagerReadsEachChaptersLevels(string scene, int chapter)
	{
		var config = Build.Obj("ConfigManager", null).Add<ConfigManager>();
		config.levelFile = Chapters.LevelFile(scene);
		var first = config.ExtractLevelData(1);
		Assert.Equal(chapter, first.chapterNumber);
		Assert.Equal(2, first.checkpoints[0].popUps.Count);
		Assert.Equal("Spot2", first.checkpoints[0].startingPoint);
		Assert.Equal("62", first.time);
		var twoStops = config.ExtractLevelData(10);
		Assert.Equal(2, twoStops.checkpoints.Count);
		Assert.Equal(chapter <= 2, config.ExtractLevelData(3).checkpoints[0].anims.Count == 1);
	}
}
