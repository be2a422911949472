/*
 * Writes the village's trophy count into the label once, at Start, and does not refresh it
 * afterwards.
 */
using UnityEngine;

public class TrophyWidget : MonoBehaviour
{
    [SerializeField]
    UILabel trophies;

    void Start()
    {
        if (trophies != null)
        {
            trophies.text = Game.instance.villageInfoSource.trophies.ToString();
        }
    }
}
