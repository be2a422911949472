// Stand-in for NGUI's UISprite, UI2DSprite, UITexture and UIAtlas: sprite widgets keep their sprite name / Sprite,
// fill amount and uv rect; nothing is drawn and an atlas holds nothing.
using UnityEngine;

public class UISprite : UIWidget
{
    public string spriteName;
    public float fillAmount = 1f;
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}

public class UITexture : UIWidget
{
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIAtlas : MonoBehaviour { }
