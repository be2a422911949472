// Places the attacker's units in battle: a tap on the map drops there the troop or hero chosen in the tray (its toggle on),
// taking the troop from the scene's troop source, and tells the battle (OnTroopSpawn / OnHeroSpawn).
using UnityEngine;
using OBREZA;

public class AttackUnitPlacement : MonoBehaviour
{
	public delegate void TroopSpawnDelegate(UnitDefinition unitDefinition, Character character, Vector3 position);
	public delegate void HeroSpawnDelegate(Hero hero, Vector3 position);

	public event TroopSpawnDelegate OnTroopSpawn;
	public event HeroSpawnDelegate OnHeroSpawn;

	[SerializeField]
	Hero heroPrefab;

	/// <summary>
	/// The press position lets a tap be told apart from a drag.
	/// </summary>
	Vector3 pressPosition;

	void Update()
	{
		if (Input.GetMouseButtonDown(0)) pressPosition = Input.mousePosition;
		// Only a release within 10 pixels of its press counts as a tap, so dragging the view
		// places nothing.
		if (!Input.GetMouseButtonUp(0) || (Input.mousePosition - pressPosition).magnitude > 10f || Camera.main == null) return;

		var battle = BattleControllerBase.instance;
		// Before the battle starts units may still be placed; once it has started and stopped
		// running, taps are ignored.
		if (battle != null && battle.started && !battle.battleIsRunning) return;

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (ray.direction.y == 0f) return;
		// Meets the ground plane y = 0: with the origin at height 10 and a direction y of -0.5,
		// the point lies 20 along the ray; a level ray never meets it, hence the check above.
		Vector3 position = ray.GetPoint(-ray.origin.y / ray.direction.y);
		Grid grid = FindObjectOfType<Grid>();
		if (grid != null && !grid.CanPlaceTroopAt(position)) return;

		// Heroes are checked before troops, and the first chosen item is placed and ends the
		// search, so a tap places one unit.
		foreach (TrayHeroButton button in FindObjectsOfType<TrayHeroButton>())
			if (IsChosen(button) && button.CanSpawn) { PlaceHero(button.hero, position); return; }
		foreach (TroopDisplay display in FindObjectsOfType<TroopDisplay>())
			if (IsChosen(display) && display.troopUnitDefinition) { PlaceTroop(display.troopUnitDefinition, position); return; }
	}

	static bool IsChosen(Component item)
	{
		UIToggle toggle = item.GetComponent<UIToggle>();
		return toggle != null && toggle.value;
	}

	void PlaceTroop(UnitDefinition unitDefinition, Vector3 position)
	{
		SceneController scene = FindObjectOfType<SceneController>();
		// The troop is taken from the scene's controller when one exists, else from Game; nothing
		// is spawned when none could be taken.
		bool taken = scene != null ? scene.ConsumeTroops(unitDefinition, 1) : Game.instance.ConsumeTroops(unitDefinition, 1);
		if (!taken || !unitDefinition.prefab) return;

		GameObject go = Instantiate(unitDefinition.prefab, position, Quaternion.identity) as GameObject;
		NGUITools.SetLayer(go, GameConfig.PlayerUnitLayer);
		Character character = go.GetComponent<Character>();
		// Without a scene controller the troop keeps its prefab's level.
		if (character != null && scene != null) character.level = scene.GetTroopLevel(unitDefinition);
		if (OnTroopSpawn != null) OnTroopSpawn(unitDefinition, character, position);
	}

	void PlaceHero(HeroInstance heroInstance, Vector3 position)
	{
		// Heroes are not taken from any stock here; the caller checked the tray button's CanSpawn.
		if (heroInstance == null || heroPrefab == null) return;
		Hero hero = Instantiate(heroPrefab, position, Quaternion.identity) as Hero;
		NGUITools.SetLayer(hero.gameObject, GameConfig.PlayerUnitLayer);
		hero.hero = heroInstance;
		if (OnHeroSpawn != null) OnHeroSpawn(hero, position);
	}
}
