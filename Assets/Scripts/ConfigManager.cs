/*
 * Parses a chapter's XML level file into LevelData. ExtractLevelData loads the whole text on every
 * call and finds the level element under the root whose number attribute matches. It then copies
 * that level's attributes, checkpoints, popups and animations into plain objects, or returns null
 * when no level matches. The chapter number comes from the root element, so every level in one
 * file shares it.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// Reads the level file of its chapter scene and returns the level GameManager asks for.
/// </summary>
public class ConfigManager : MonoBehaviour {
	public TextAsset levelFile;
	
	public LevelData ExtractLevelData(int levelNumber) {
		XmlDocument document = new XmlDocument();
		document.LoadXml(levelFile.text);
		// The XPath looks only at direct children of the root, and the match is on text: for level
		// 3 it is level[@number='3'], so a file that writes '03' would not match.
		XmlElement level = (XmlElement)document.DocumentElement.SelectSingleNode("level[@number='" + levelNumber + "']");
		if(level == null) {
			print("no data for level " + levelNumber + " in " + levelFile.name);
			return null;
		}
		
		LevelData levelData = new LevelData();
		// int.Parse throws if the root lacks a numeric chapter attribute, even when the level
		// itself was found.
		levelData.chapterNumber = int.Parse(document.DocumentElement.GetAttribute("chapter"));
		levelData.numberOfAICars = level.GetAttribute("aicars");
		levelData.vehicleStartYRotation = level.GetAttribute("startyrotation");
		levelData.time = level.GetAttribute("time");
		levelData.highScoreTilt = level.GetAttribute("highscoretilt");
		levelData.highScoreTouch = level.GetAttribute("highscoretouch");
		foreach(XmlElement node in level.SelectNodes("checkpoint")) {
			CheckPoint checkpoint = new CheckPoint();
			checkpoint.vehicleSpriteNo = node.GetAttribute("vehicle");
			checkpoint.cargoSprite = node.GetAttribute("cargo");
			checkpoint.startingPoint = node.GetAttribute("start");
			checkpoint.endingPoint = node.GetAttribute("end");
			checkpoint.topPopUp = node.GetAttribute("toppopup");
			foreach(XmlElement popUp in node.SelectNodes("popup")) {
				checkpoint.popUps.Add(popUp.InnerText);
			}
			foreach(XmlElement animNode in node.SelectNodes("anim")) {
				Anim anim = new Anim();
				anim.type = animNode.GetAttribute("type");
				anim.animNo = animNode.GetAttribute("no");
				anim.target = animNode.GetAttribute("target");
				checkpoint.anims.Add(anim);
			}
			levelData.checkpoints.Add(checkpoint);
		}
		return levelData;
	}
}
