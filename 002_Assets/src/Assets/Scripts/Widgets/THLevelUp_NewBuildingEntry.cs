/*
 * One row that shows a building icon with either a new marker or an x-count label.
 */
using UnityEngine;

public class THLevelUp_NewBuildingEntry : MonoBehaviour {
    
    [SerializeField]
    UI2DSprite buildingIcon;
    
    [SerializeField]
    UILabel newLabel;
    
    [SerializeField]
    UILabel countLabel;
    
    public void SetInfo(Sprite buildingIconSprite, string count, bool isNew = false)
    {
        // Exactly one of the two labels is shown, and the count text is set even while its label
        // is hidden.
        countLabel.gameObject.SetActive(!isNew);
        newLabel.gameObject.SetActive(isNew);
        
        buildingIcon.sprite2D = buildingIconSprite;
        countLabel.text = "x" + count;
    }
}
