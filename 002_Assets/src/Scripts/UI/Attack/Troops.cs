/*
 * Builds the attack tray of hero and troop buttons once on Start and registers itself as the
 * static instance. Heroes come from the altar source plus donated heroes, and only heroes with
 * zero revive time get a button. Troops get one item per unit definition in each configured
 * category. The first hero and troop fill the scene templates, later ones are clones parented to
 * the grid, and then the grid is laid out, scrolled back and its first child's toggle selected.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;
using OBREZA.UI;
using OBREZA.UI.Attack;

namespace OBREZA.UI.Attack
{
	public class Troops : MonoBehaviour 
	{
		/// <summary>
		/// Assigned in Start, so instance is null until then and afterwards holds the last tray
		/// that started.
		/// </summary>
		private static Troops _instance;

		[SerializeField]
		private UnitCategory[] unitCategories;
		[SerializeField]
		private UIGrid itemGrid;
		[SerializeField]
		private GameObject firstItem;
		[SerializeField]
		private float padding;
		[SerializeField]
		private TrayHeroButton heroItem;
		
		private int frameCounter;
		private bool firstButton = true;
		
		// 専用アクセサ
		
		public static Troops instance
		{
			get { 
				return _instance; 
			}
		}
		
		// Use this for initialization
		void Start () 
		{
			_instance = this;

			frameCounter = 0;
		
			PopulateItems();
		}

		public void ResetTray ()
		{
			// Repeats the end of PopulateItems; the first grid child must carry a UIToggle.
			if (itemGrid) {
				itemGrid.Reposition();
				var scrollView = itemGrid.As<UIScrollView>();
				if (scrollView) {
					scrollView.ResetPosition();
				}
				var grid = itemGrid.GetChildList();
				if (grid.Count > 0) {
					var item = grid[0];
					var toggle = item.GetComponent<UIToggle>();
					toggle.value = true;
				}
			}
		}

		// オブジェクトのポップアップ用関数

		public void PopulateItems ()
		{
			Debug.Log("Populating heroes. Source " + Game.instance.altarHeroSource);
			// Donated heroes from the game's hero list are appended to the list the altar source
			// returns.
			IList<HeroInstance> heroList = Game.instance.altarHeroSource.GetAltarHeroes();
			foreach (HeroInstance hero in Game.instance.heroes) {
				if (hero.isFromDonate) {
					heroList.Add(hero);
				}
			}
			Debug.Log("Hero count: " + heroList.Count);
			int heroItemIndex = 0;
			foreach (HeroInstance hero in heroList) {
				// Reviving heroes are skipped and only placed heroes advance the index, so the
				// first placed hero fills the template button.
				if (hero.timeTillRevive == 0) {
					PopulateHeroItem(heroItemIndex++, hero);
				}
			}
			// With no placed hero the template button would stay empty, so it is hidden.
			if (heroList.Count == 0 || heroItemIndex == 0) {
				heroItem.gameObject.SetActive(false);
			}

			int itemIndex = 0;
			foreach (UnitCategory category in unitCategories) {
				IList<UnitDefinition> unitList = UnitDatabase.instance.GetCategory(category);
				foreach (UnitDefinition unitDefinition in unitList) {
					PopulateTroopItem(itemIndex++, unitDefinition);
				}
			}

			if (itemGrid) {
				itemGrid.Reposition();
				var scrollView = itemGrid.As<UIScrollView>();
				if (scrollView) {
					scrollView.ResetPosition();
				}
				var grid = itemGrid.GetChildList();
				if (grid.Count > 0) {
					var item = grid[0];
					var toggle = item.GetComponent<UIToggle>();
					toggle.value = true;
				}
			}
		}

		private void PopulateTroopItem (int itemIndex, UnitDefinition unitDefinition)
		{
			var unitDisplay = firstItem.As<IUnitDefinitionDisplay>();
			var troopDisplay = firstItem.GetComponent<TroopDisplay>();
			var itemTransform = firstItem.transform;
			// Index 0 fills the template itself; each clone is parented to the grid, its scale
			// reset to one and then activated.
			if (itemIndex != 0) {
				itemTransform = Instantiate(firstItem.transform) as Transform;
				itemTransform.parent = itemGrid.transform;
				itemTransform.localScale = Vector3.one;
				itemTransform.gameObject.SetActive(true);
				unitDisplay = itemTransform.As<IUnitDefinitionDisplay>();
				troopDisplay = itemTransform.GetComponent<TroopDisplay>();
			}

			unitDisplay.definition = unitDefinition;
			troopDisplay.troopUnitDefinition = unitDefinition;
			// Units with no current value are hidden, but they still used up an item index.
			if(troopDisplay.currentValue <= 0) {
				troopDisplay.gameObject.SetActive(false);
			}
			// Zero-padded names make name order follow sortingIndex, e.g. 7 becomes "T007", and
			// the "T" prefix sorts after hero "H" names.
			itemTransform.gameObject.name = "T" + unitDefinition.sortingIndex.ToString("000");
			itemGrid.repositionNow = true;
		}
		
		private void PopulateHeroItem (int itemIndex, HeroInstance hero)
		{
			if (hero == null) {
				Debug.LogError("Hero is null!! Cannot create button for null hero.");
			}
			if (heroItem == null) {
				return;
			}

			var heroButton = heroItem;
			if (itemIndex != 0) {
				heroButton = Instantiate(heroItem) as TrayHeroButton;
				if(heroButton == null) {
					Debug.Log("Failed to create hero item");
				}
				heroButton.transform.parent = itemGrid.transform;
				heroButton.transform.localScale = Vector3.one;
			}

			// Listed character types map to 1–6 and others stay 0, so a tank hero with rarity 3
			// and index 12 is named "H02_03_012".
			int type = 0;
			switch(hero.definition.type) {
				case CharacterType.Melee_Kinsetsu:		type = 1;	break;
				case CharacterType.Tank_Tate:			type = 2;	break;
				case CharacterType.Range_Yumi:			type = 3;	break;
				case CharacterType.Magic_Mahou:			type = 4;	break;
				case CharacterType.AirMagic_KuchuMahou:	type = 5;	break;
				case CharacterType.Healer_Kaifuku:		type = 6;	break;
			}
			heroButton.name = "H" + type.ToString("00")
							+ "_" + hero.rarity.ToString("00")
							+ "_" + hero.definition.index.ToString("000");

			heroButton.hero = hero;
		}
    }
}
