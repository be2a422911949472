/*
 * Shows how many troops of one unit definition have been spawned, using the scene's
 * SceneController when it also acts as an IBattleResultSource. Start caches the sprite and the
 * parent grid, then draws once. Update asks for the count every frame and redraws only when it
 * differs from the cached value.
 */
using UnityEngine;

public class ConsumedTroopDisplay : MonoBehaviour {
	[SerializeField]
	private UILabel resourceLabel;

	public UnitDefinition troopUnitDefinition;
	private IBattleResultSource battleResultSource;
	private int currentValue;
	private UISprite sprite;
	private UIGrid grid;

	// Use this for initialization
	void Start () {
		var sceneController = GameObject.FindObjectOfType<SceneController>();
		battleResultSource = sceneController as IBattleResultSource;
		sprite = GetComponent<UISprite>();
		grid = NGUITools.FindInParents<UIGrid>(transform);
		UpdateDisplay();
	}
	
	// Update is called once per frame
	void Update () {
		if (battleResultSource!=null) {
			if (currentValue!=battleResultSource.GetSpawnedTroops(troopUnitDefinition)) {
				UpdateDisplay();
			}
		}
	}

	void UpdateDisplay() {
		if (battleResultSource==null) {
			return;
		}
		currentValue=battleResultSource.GetSpawnedTroops(troopUnitDefinition);


		// A count of zero hides the sprite through alpha, and the grid is repositioned after every
		// redraw.
		if (currentValue==0) {
			sprite.alpha=0;
		}
		else {
			sprite.alpha=1;
		}

		grid.Reposition();


		if (troopUnitDefinition && resourceLabel) {
			resourceLabel.text="x"+currentValue;
		}
	}
}
