/*
 * Exposes two sprite fill amounts as properties: fillHigh drives the bottom sprite and fillLow
 * drives the top sprite.
 */
using UnityEngine;

public class StatusDoubleSlider : MonoBehaviour
{
    [SerializeField]
    UISprite fillTop;

    [SerializeField]
    UISprite fillBottom;

    public float fillHigh
    {
        set
        {
            fillBottom.fillAmount = value;
        }
        get
        {
            return fillBottom.fillAmount;
        }
    }

    public float fillLow
    {
        set
        {
            fillTop.fillAmount = value;
        }
        get
        {
            return fillTop.fillAmount;
        }
    }
}
