/*
 * HUD popup for the building selected on the grid. It shows the building's name and level and
 * fades a selected display in or out. gridObject must be assigned before ShowSelected, because
 * ShowSelected refreshes the labels from it before playing the tween.
 */
using UnityEngine;

public class PopupStatus : PopupHudWidget {
    [SerializeField]
    private TweenAlpha selectedDisplayAlphaTween = null;

    [SerializeField]
    private UIWidget selectedDisplay = null;
    
    [SerializeField]
    private UILabel buildingLabel = null;
	
    [SerializeField]
    private UILabel subLabel = null;

    [HideInInspector]
    public GridObject gridObject;

	// Is this being shown? Since we need access to this.
	private bool _isShowingSelected = true;

	public bool isShowing {
        get { return _isShowingSelected; }
    }
	
	// Hides the selected panel on level start
	private void Start() {
        // _isShowingSelected starts true, so the display fades out at start unless the cursor
        // already holds an object.
        if (GridCursor.instance.gridObject == null && _isShowingSelected) {
            HideSelected();
        }
	}

	// Toggles the selected panel
	public void ShowSelected() {
        UpdateLabel();
        if (selectedDisplayAlphaTween) {
            selectedDisplayAlphaTween.PlayForward();
        }		 
		_isShowingSelected = true;
	}

    public void UpdateLabel() {
        // If gridObject is null, both labels keep their previous text.
        if (gridObject != null) {
            UnitDefinition unitDef = gridObject.unitDefinition;

            // Building name.
            if (buildingLabel != null) {
                // A MapObjectController's displayName is used in place of the unit definition's
                // name when one exists.
                MapObjectController mapController = gridObject.gameObject.GetComponent<MapObjectController>();
                if (mapController != null) {
                    buildingLabel.text = mapController.displayName;
                }
                else {
                    buildingLabel.text = unitDef.name;
                }
            }

            // Level or other subinfo.
            if (subLabel != null && gridObject.mapObject != null) {
                subLabel.text = "Level " + gridObject.mapObject.level;
            }
            else if (subLabel != null) {
                subLabel.text = string.Empty;
            }
        }
    }

	// Toggles the selected panel.
	public void HideSelected() {
        if (selectedDisplayAlphaTween) {            
            selectedDisplayAlphaTween.PlayReverse();
        }
		_isShowingSelected = false;
	}
}
