using System.Collections.Generic;

/// <summary>
/// One level of a chapter's level file. Numbers stay strings, as GameManager parses them.
/// </summary>
public class LevelData {
	public int chapterNumber;
	public string numberOfAICars;
	public string vehicleStartYRotation;
	public string time;
	public string highScoreTilt;
	public string highScoreTouch;
	public List<CheckPoint> checkpoints = new List<CheckPoint>();
}

/// <summary>
/// Drive from startingPoint to endingPoint with vehicle vehicleSpriteNo, after its popups.
/// </summary>
public class CheckPoint {
	public string vehicleSpriteNo;
	public string cargoSprite;
	public string startingPoint;
	public string endingPoint;
	public string topPopUp;
	public List<string> popUps = new List<string>();
	public List<Anim> anims = new List<Anim>();
}

/// <summary>
/// type is "startinganim" or "endinganim"; target "tovehicle" walks to the vehicle, anything else from it.
/// </summary>
public class Anim {
	public string type;
	public string animNo;
	public string target;
}
