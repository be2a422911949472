/*
 * Shows one selection cursor over a GridObject. Attach activates it, moves the target to the
 * selected layer, plays a select sound and spawns a tap effect, and Update then keeps the cursor
 * and its four arrows on the object each frame. Detach lets go only when canDetach holds, while
 * ForceDetach always lets go, either returning the object or destroying it. Listeners learn of
 * both through the OnAttach and OnDetach events.
 */
using UnityEngine;

public class GridCursor : MonoBehaviour {
    public delegate void GridCursorAttachDelegate();
    public delegate void GridCursorDetachDelegate();

    public event GridCursorAttachDelegate OnAttach;
    public event GridCursorDetachDelegate OnDetach;

    /// <summary>
    /// Found lazily with FindObjectOfType on first access; Awake also assigns it, so the most
    /// recently awakened cursor replaces any earlier one.
    /// </summary>
    private static GridCursor _instance;
    public static GridCursor instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<GridCursor>();
            }
            return _instance;
        }
    }

    public Grid grid;
    [HideInInspector]
    public GridObject gridObject;
    public Transform upArrow;
    public Transform downArrow;
    public Transform leftArrow;
    public Transform rightArrow;

    /// <summary>
    /// Captured in Attach so that ForceDetach can move the object back to where it stood when it
    /// was selected.
    /// </summary>
    private Vector3 positionOnAttachment;

    [HideInInspector]
    public bool blockDetach;

    public string selectedLayer = "UnitSelection";
    public string deselectedLayer = "Unit";
    void Awake() {
        _instance = this;
    }
    void Start() {
        // The cursor starts hidden, and an inactive object gets no Update calls, so per-frame
        // tracking runs only between Attach and a detach.
        gameObject.SetActive(false);
    }
    void Update() {
        UpdatePosition();
    }

    [ContextMenu("Update Position")]
    public void UpdatePosition() {
        if (gridObject == null) {
            return;
        }
        // The purchase panel is shown while the selected object has no mapObject and hidden
        // otherwise.
        if (PopupPurchasePanel.instance != null) {
            if (gridObject.mapObject == null) {
                PopupPurchasePanel.instance.Show();
            } else {
                PopupPurchasePanel.instance.Hide();
            }
        }
        transform.position = gridObject.transform.position;

        // Arrow offsets scale with the object's size: for size (2, 2), upArrow goes to (-1, 0.75),
        // downArrow to (1, -0.667), rightArrow to (1, 0.75) and leftArrow to (-1, -0.667).
        Vector3 localPosition = Vector3.zero;
        localPosition.x = gridObject.size.x * -0.5f;
        localPosition.y = gridObject.size.y * 0.375f;
        upArrow.localPosition = localPosition;

        localPosition.x = gridObject.size.x * 0.5f;
        localPosition.y = gridObject.size.y * -0.3333f;
        downArrow.localPosition = localPosition;

        localPosition.x = gridObject.size.x * 0.5f;
        localPosition.y = gridObject.size.y * 0.375f;
        rightArrow.localPosition = localPosition;

        localPosition.x = gridObject.size.x * -0.5f;
        localPosition.y = gridObject.size.y * -0.3333f;
        leftArrow.localPosition = localPosition;
    }
    public void Attach(GridObject target) {
        // When switching selection, a current object without a mapObject keeps the cursor. If
        // Detach refuses because canDetach is false, gridObject stays set and the new target is
        // ignored.
        if (gridObject != null) {
            if (gridObject.mapObject == null) { return; }
            Detach();
            if (gridObject != null) { return; }
        }
        gameObject.SetActive(true);
        gridObject = target;
        gridObject.gameObject.layer = LayerMask.NameToLayer(selectedLayer);
        this.positionOnAttachment = target.transform.position;
        UpdatePosition();

        if (target) {
            UnitDefinition unitDefinition = target.unitDefinition;
            if (unitDefinition) {
                // The sound is picked by idString, and both dark elixir ids reuse the elixir
                // sound.
                if (unitDefinition.idString == "gold_mine" || unitDefinition.idString == "gold_storage") {
                    MasterAudio.PlaySoundAndForget("Unit Select Gold");
                } else if (unitDefinition.idString == "elixir_collector" || unitDefinition.idString == "elixir_storage") {
                    MasterAudio.PlaySoundAndForget("Unit Select Elixir");
                } else if (unitDefinition.idString == "dark_elixir_drill" || unitDefinition.idString == "dark_elixir_storage") {
                    MasterAudio.PlaySoundAndForget("Unit Select Elixir");
                }else {
                    MasterAudio.PlaySoundAndForget("Unit Select");
                }
            }


            // The tap effect is spawned from the "main" pool, one object-height above the cursor.
            Vector3 vector = new Vector3(transform.position.x, transform.position.y + gridObject.size.y, transform.position.z);
            PathologicalGames.PoolManager.Pools["main"].Spawn("Tap_On_Building", vector, Quaternion.identity);
        }
        if (OnAttach != null) {
            OnAttach();
        }
    }
    public void Detach() {
        // When canDetach is false, the selection stays and only an error sound plays; Attach
        // checks gridObject afterwards to notice this refusal.
        if (canDetach) {
            if (PopupPurchasePanel.instance != null) {
                PopupPurchasePanel.instance.Hide();
            }
            if (gridObject) {
                gridObject.gameObject.layer = LayerMask.NameToLayer(deselectedLayer);
                gridObject.UpdateMapObjectPosition();
                gridObject.CheckValidPosition();
            }
            gridObject = null;
            gameObject.SetActive(false);
            if (OnDetach != null) {
                OnDetach();
            }
        } else {
            MasterAudio.PlaySoundAndForget("UI Error");
        }
    }

    /// <summary>
    /// Ignores canDetach. An object with a mapObject is returned to positionOnAttachment and
    /// deselected, one without a mapObject is destroyed, and OnDetach fires in every case.
    /// </summary>
    public void ForceDetach() {
        PopupPurchasePanel.instance.Hide();
        if (gridObject != null) {
            if (gridObject.mapObject != null) {
                gridObject.transform.position = this.positionOnAttachment;
                gridObject.gameObject.layer = LayerMask.NameToLayer(deselectedLayer);
                gridObject.UpdateMapObjectPosition();
                gridObject.CheckValidPosition();
            } else {
                Destroy(gridObject.gameObject);
            }
        }
        gridObject = null;
        gameObject.SetActive(false);
        if (OnDetach != null) {
            OnDetach();
        }
    }

    /// <summary>
    /// True when there is no grid or no selection to check, or when the grid accepts the object's
    /// position, and only if blockDetach is not set.
    /// </summary>
    public bool canDetach {
        get {
            return ((grid == null || gridObject == null || grid.IsValidPosition(gridObject)) && !blockDetach);
        }
    }
    /// <summary>
    /// Objects without a mapObject stay attached.
    /// </summary>
    public void DetachIfNotBuilding() {
        if (gridObject && gridObject.mapObject) {
            Detach();
        }
    }

}
