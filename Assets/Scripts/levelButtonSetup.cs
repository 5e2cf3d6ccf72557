/*
 * Sets a level button's look from its unlocked state, star count and level number. When unlocked,
 * the button's collider (on the background's parent) is enabled, the lock is hidden and the stars
 * are lit or dimmed. When locked, the collider is off, the lock shows, the stars are hidden and
 * the label is grey; the number label is set either way.
 */
using UnityEngine;

public class levelButtonSetup : MonoBehaviour {
	public UISprite buttonBackGround;
	public UISprite[] stars;
	public Renderer lockSprite;
	public UILabel levelNumberLabel;
	// Use this for initialization
	void Start () {
	
	}
	
	public void UpdateState(bool unlocked, int starCount, int levelNumber)
	{
		if(unlocked)
		{
			this.buttonBackGround.transform.parent.collider.enabled = true;
			this.lockSprite.enabled = false;
			// Star i is lit when i ≤ starCount, so 2 lights the first two and dims the third;
			// values above 3 light all, and 0 or less lights none. stars needs at least three
			// entries.
			for (int i = 1; i <= 3; i++)
			{
				stars[i-1].enabled = true;
				if(i <= starCount)
				{
					stars[i-1].spriteName = "LEVEL-STAR-N";
				}
				else
				{
					stars[i-1].spriteName = "LEVEL-STAR-D";
				}
			}
			this.levelNumberLabel.color = Color.white;
			this.buttonBackGround.spriteName = "LEVEL-PANEL-N";			
		}
		else
		{
			this.buttonBackGround.transform.parent.collider.enabled = false;
			this.lockSprite.enabled = true;
			this.stars[0].enabled = false;
			this.stars[1].enabled = false;
			this.stars[2].enabled = false;
			this.levelNumberLabel.color = Color.gray;
			this.buttonBackGround.spriteName = "LEVEL-PANEL-D";
		}
		
		this.levelNumberLabel.text = levelNumber.ToString();
	}
}
