/*
 * Shows one slot of a barracks training queue: icon, level, count, progress, remaining time and a
 * cancel button. Assigning trainingItem shows or hides the slot's widgets. Update then reads
 * count, progress and time from the item every frame. Cancel removes the item through the Barracks
 * on the object GridCursor currently holds.
 */
using UnityEngine;

public class TroopQueueItemView : MonoBehaviour {
    [SerializeField]
    private UISprite iconSprite = null;

    [SerializeField]
    private UILabel levelLabel;

    [SerializeField]
    private UILabel countLabel = null;

    [SerializeField]
    private UIProgressBar timerProgressBar = null;

    [SerializeField]
    private UILabel timeLabel = null;

    [SerializeField]
    private UIButton cancelButton = null;
    
    [SerializeField]
    private UISprite backlight = null;
    
    private UnitDefinition troopUnitDefinition;

    private UIGrid _grid;
    public UIGrid grid {
        get {
            // Searches all ancestors for the nearest UIGrid and caches it; a destroyed grid tests
            // false, so it is searched for again.
            if (!_grid) {
                _grid = NGUITools.FindInParents<UIGrid>(transform);
            }
            return _grid;
        }
    }

    private Animation _parentAnimation;
    public Animation parentAnimation {
        get {
            if (_parentAnimation == null) {
                // Only the direct parent is checked, unlike grid, which searches every ancestor.
                _parentAnimation = transform.parent.GetComponent<Animation>();
            }
            return _parentAnimation;
        }
    }

    private OBREZA.TrainingQueueItem _trainingItem;
    public OBREZA.TrainingQueueItem trainingItem {
        get {
            return _trainingItem;
        }
        set {
            _trainingItem = value;
            UpdateDisplay();
        }
    }
    
    // Use this for initialization
    void Start () {
        UpdateDisplay();
    }

    void UpdateDisplay() {
        // A null item turns the slot into an empty placeholder. The progress bar is optional in
        // both branches.
        if (_trainingItem != null) {
            troopUnitDefinition = _trainingItem.troopUnitDefinition;
            iconSprite.gameObject.SetActive(true);
            iconSprite.spriteName = troopUnitDefinition.iconName;
            countLabel.gameObject.SetActive(true);
            levelLabel.gameObject.SetActive(true);
            // The level is the player's current level for this troop type, taken from
            // Game.instance.
            levelLabel.text = "Lv." + Game.instance.UnitLevel(troopUnitDefinition);
            cancelButton.gameObject.SetActive(true);
            backlight.gameObject.SetActive(true);
            
            if (timerProgressBar != null) {
                timerProgressBar.gameObject.SetActive(true);
            }
        }
        else {
            iconSprite.gameObject.SetActive(false);
            countLabel.gameObject.SetActive(false);
            levelLabel.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            backlight.gameObject.SetActive(false);

            if (timerProgressBar != null) {
                timerProgressBar.gameObject.SetActive(false);
            }
        }
    }

	void Update () {
        if (trainingItem != null) {
            if (countLabel) {
                countLabel.text = trainingItem.count + "x";
            }
            if (timerProgressBar) {
                // Progress is elapsed time over required time, so 15 of 60 gives 0.25. A required
                // time of zero or less shows 0 instead of dividing.
                timerProgressBar.value = trainingItem.timeRequired > 0 ? trainingItem.time / trainingItem.timeRequired : 0f;
            }
            if (timeLabel) {
                // Remaining time is required minus elapsed, so 60 - 15 = 45 before formatting.
                timeLabel.text = GameConfig.FormatTime(trainingItem.timeRequired - trainingItem.time);
            }
        }
	}
    
    public void Cancel() {
        // Do a sanity check lol
        OBREZA.Barracks barracks = GridCursor.instance.gridObject.GetComponent<OBREZA.Barracks>();
        if (barracks) {
            barracks.DequeueTroop(trainingItem);
        }
        else {
            Debug.LogError("Failed to cancel troop. Couldn't find barracks");
        }
    }
}
