/*
 * Shows a unit's icon, quest-lock shade, level and troop count, redrawn every frame and, through
 * ExecuteInEditMode, in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TroopCountWidget : MonoBehaviour
{
    [SerializeField]
    UILabel level;

    [SerializeField]
    UILabel quantity;

    [SerializeField]
    GameObject shade;

    [SerializeField]
    UISprite icon;

    [TroopIndex]
    public string unitId;

    /// <summary>
    /// Looked up from UnitDatabase by unitId on every access, so a change to unitId shows on the
    /// next redraw.
    /// </summary>
    public UnitDefinition unitDef
    {
        get
        {
            return UnitDatabase.instance.GetUnitById(unitId);
        }
    }

    void Start()
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Redrawing every frame keeps the level and count in step with Game state without any change
    /// events.
    /// </summary>
    void Update()
    {
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        if (icon != null)
        {
            icon.spriteName = unitDef.iconName;
        }

        // The shade is shown only while the unit is locked by a quest.
        if (shade != null)
        {
            if (unitDef.isLockedByQuest)
            {
                shade.gameObject.SetActive(true);
            }
            else
            {
                shade.gameObject.SetActive(false);
            }
        }

        // Level and quantity come from Game.instance, so while no Game instance exists, only the
        // icon and shade are updated.
        if (Game.instance != null)
        {
            int unitLevel = Game.instance.UnitLevel(unitDef);
            if (level != null)
            {
                level.text = "Lv " + unitLevel;
            }

            int unitQuantity = Game.instance.GetTroops(unitDef);
            if (quantity != null)
            {
                quantity.text = "x" + unitQuantity;
            }
        }
    }
}
