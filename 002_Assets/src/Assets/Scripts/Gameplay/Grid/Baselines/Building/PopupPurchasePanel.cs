/*
 * A singleton popup with OK and Cancel for placing a building, which forward to GameController.
 * While fully visible, it follows the GridCursor's object every frame at 2.5 units below it. It
 * hides itself once the cursor has no object.
 */
using UnityEngine;

public class PopupPurchasePanel : PanelController {
    private static PopupPurchasePanel _instance;
    public static PopupPurchasePanel instance {
        get {
            return _instance;
        }
    }

    void Awake() {
        // The panel that ran Awake most recently becomes the instance.
        _instance = this;
    }

    void Update() {
        if (this.alpha == 1.0f && GridCursor.instance.gameObject != null) {
            this.transform.position = new Vector3(GridCursor.instance.gameObject.transform.position.x,
                                                   GridCursor.instance.gameObject.transform.position.y - 2.5f,
                                                   GridCursor.instance.gameObject.transform.position.z);
        }

        if (this.alpha == 1.0f && GridCursor.instance.gameObject == null) {
            Hide();
        }
    }

    public override void Show() {
        // Checking alpha first means a second Show does nothing and does not fire the will/did
        // callbacks again.
        if (panel.alpha != 1.0f) {
            gameObject.SetActive(true);
            PanelWillShow();
            panel.alpha = 1.0f;
            PanelDidShow();
        }
    }

    public override void Hide() {
        // The object is deactivated only after the callbacks, so they run while it is still
        // active.
        if (panel.alpha != 0.0f) {
            PanelWillHide();
            panel.alpha = 0.0f;
            PanelDidHide();
            gameObject.SetActive(false);
        }        
    }

    public void Cancel() {
        if (GameController.instance != null) {
            GameController.instance.CancelBuilding();
        }
    }

    public void Ok() {
        if (GameController.instance != null) {
            GameController.instance.PurchaseBuilding();
        }
    }
}
