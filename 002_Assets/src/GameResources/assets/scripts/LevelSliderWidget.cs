/*
 * Drives a level label and slider for the currently selected grid objects. Update fades the panel
 * in or out as the selection appears or empties, and mirrors the first selected object's level.
 * Up, Down and the slider callback write new levels to each selected object's map object and
 * refresh its building view. Up and Down also raise the static onLevelChange event.
 */
using UnityEngine;

public class LevelSliderWidget : MonoBehaviour
{
    TweenAlpha tween;
    /// <summary>
    /// Tracks the fade state so that the tween is toggled once per selection change rather than
    /// every frame.
    /// </summary>
    bool showing = false;

    [SerializeField]
    UILabel levelLabel;
    [SerializeField]
    UISlider levelSlider;

    /// <summary>
    /// Upper bound for the slider mapping. It is set to the unit's max level only when exactly one
    /// object is selected, and to 10 otherwise.
    /// </summary>
    int maxLevel = 10;

    public delegate void OnLevelChange();
    public static event OnLevelChange onLevelChange;

    void Start()
    {
        tween = gameObject.GetComponent<TweenAlpha>();
    }

    void Update()
    {
        if (GridObject.HasSelection == false)
        {
            if (showing)
            {
                showing = false;
                tween.Toggle();
            }
        }
        else
        {
            if (!showing)
            {
                showing = true;
                tween.Toggle();
            }
            GridObject[] list = GridObject.GetSelection();
            if (list.Length > 0)
            {
                UpdateDisplay(list[0], list.Length == 1);
            }
        }
    }

    public void Up()
    {
        GridObject[] list = GridObject.GetSelection();
        foreach (GridObject item in list)
        {
            // Skips objects already at their definition's max level; Down likewise keeps levels at
            // 1 or above.
            if (item != null && item.mapObject != null && item.level < item.unitDefinition.maxLevel)
            {
                item.mapObject.level++;
                item.UpdateBuildingView();
            }
        }
        if (onLevelChange != null)
        {
            onLevelChange();
        }
    }

    public void Down()
    {
        GridObject[] list = GridObject.GetSelection();
        foreach (GridObject item in list)
        {
            if (item != null && item.mapObject != null && item.level > 1)
            {
                item.mapObject.level--;
                item.UpdateBuildingView();
            }
        }
        if (onLevelChange != null)
        {
            onLevelChange();
        }
    }

    void UpdateDisplay(GridObject gridObject, bool setMaxLevel)
    {
        if (gridObject.mapObject == null)
        {
            Debug.Log("Map Object Null!");
            return;
        }
        if (gridObject.mapObject.level <= 0)
        {
            // A level of 0 or less is corrected to 1 on the map object itself.
            gridObject.mapObject.level = 1;
        }
        if (setMaxLevel)
        {
            maxLevel = gridObject.unitDefinition.maxLevel;
        }
        else
        {
            maxLevel = 10;
        }
        levelLabel.text = "Level " + gridObject.mapObject.level.ToString();
        if (maxLevel <= 1)
        {
            levelSlider.value = 1;
        }
        else
        {
            // Level 1 maps to 0, and each level fills one step of 1/maxLevel: with max 10, level 5
            // gives 0.4. Max level alone would give 0.9, so it is forced to 1.
            float scale = Mathf.InverseLerp(1, maxLevel + 1, (float)gridObject.mapObject.level);
            if (gridObject.mapObject.level == maxLevel)
            {
                scale = 1.0f;
            }
            levelSlider.value = scale;
        }
    }

    public void SliderValueChanged()
    {
        // Inverse of the display mapping: 0.4 gives Lerp 5, floored to 5. A value of 1 gives 11,
        // which is clamped to 10.
        int val = Mathf.Clamp(Mathf.FloorToInt(Mathf.Lerp(1, maxLevel + 1, levelSlider.value)), 1, maxLevel);
        levelLabel.text = "Level " + val.ToString();
        GridObject[] list = GridObject.GetSelection();
        foreach (GridObject item in list)
        {
            if (item != null && item.mapObject != null)
            {
                // Each object is capped at its own max level, so a mixed selection can end at
                // different levels.
                int itemVal = Mathf.Min(val, item.unitDefinition.maxLevel);
                if (item.mapObject.level != itemVal)
                {
                    item.mapObject.level = itemVal;
                    Debug.Log("Level up " + val);
                }
                item.UpdateBuildingView();
            }
        }
    }
}
