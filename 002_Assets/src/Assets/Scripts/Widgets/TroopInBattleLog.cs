/*
 * Fills one battle log entry with a unit's icon, count and level, looking the unit up by its id.
 */
using UnityEngine;

public class TroopInBattleLog : MonoBehaviour {

    [SerializeField]
    UISprite iconSprite;
    [SerializeField]
    UILabel countLabel;
    [SerializeField]
    UILabel levelLabel;

    public void SetInfo(string idString, int count,int level)
    {
        var unitDef = UnitDatabase.instance.GetUnitById(idString);
        // Each UI reference is optional; Unity's bool conversion skips any that are unassigned or
        // destroyed.
        if (iconSprite)
        {
            iconSprite.spriteName = unitDef.iconName;
        }
        if (countLabel)
        {
            countLabel.text = "x" + count;
        }
        if (levelLabel)
        {
            levelLabel.text = "Lv."+level;
        }
    }
}
