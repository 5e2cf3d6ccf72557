// Stand-in for NGUI's widgets: sprites and labels hold what they show; nothing is drawn.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public string spriteName;
	public UIAtlas atlas;
	public int depth;
	public Color color = Color.white;

	public void MakePixelPerfect() { }
}

public class UILabel : MonoBehaviour
{
	public string text = "";
	public UIFont font;
	public Color color = Color.white;
}

public class UIFont : MonoBehaviour { }

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

public class UIPanel : MonoBehaviour
{
	// Nothing is drawn, so there is nothing to rebuild.
	public void Refresh() { }
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, Right, BottomRight }

	public Side side;
}

public class UIStretch : MonoBehaviour { }
