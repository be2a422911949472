/*
 * Lets the player pick a troop to research in the selected laboratory. Refresh takes the
 * laboratory from the grid cursor's selection, updates the in-progress header and hands the
 * laboratory to each research button. Confirm opens the troop info panel for a button's unit, and
 * Research starts the upgrade of the unit held there. While an upgrade runs, Update rewrites the
 * remaining time and the gem cost to finish it every frame.
 */
using UnityEngine;

using OBREZA.UI.Main.Training;

namespace OBREZA {
	[RequireComponent(typeof(UIPanel))]
	public class ResearchPanel : AnimatedPanel {
		[SerializeField]
		private SpriteRenderer illustrationSprite;

		[SerializeField]
		private GameObject upgradingSet;
		[SerializeField]
		private UI2DSprite upgradingSprite;
		[SerializeField]
		private UILabel unitLabel;
		[SerializeField]
		private UILabel timeLabel;

		[SerializeField]
		private CostView finishNowCostView;

		[SerializeField]
		private TroopInfo troopInfoPanel;

		[SerializeField]
		private ResearchButton[] researchButtons;

		private Laboratory laboratory;

		private void Awake () {
		}

		/// <summary>
		/// Shows the secretary leader's illustration when one exists, then refreshes.
		/// </summary>
		protected override void PanelWillShow () {
			HeroInstance hero = Game.instance.GetHeroLeader(LeaderType.Secretary);
			if(hero!=null) {
				illustrationSprite.sprite = hero.definition.LoadMainSprite();
			}
			Refresh();
		}

		private void Start() {
			troopInfoPanel.Hide();
		}

		private void Update () {
			if (laboratory != null && laboratory.upgradeTroopDefinition != null) {
				if (timeLabel != null) {
					timeLabel.text = GameConfig.FormatTime (laboratory.upgradeTimeLeft, true, "timeNone");
				}
				if (finishNowCostView != null) {
					float cost = Game.FinishNowCost (laboratory.upgradeTimeLeft);
					finishNowCostView.SetCost (ResourceType.Gems, cost);
				}
			}
		}



		/// <summary>
		/// The selection step must run first so the header and buttons see the current laboratory.
		/// </summary>
		public void Refresh () {
			RefreshSelection ();
			RefreshHeader ();
			RefreshItems ();
		}

		/// <summary>
		/// With no cursor or no selection, the previous laboratory is kept; a selection without a
		/// Laboratory component sets it to null.
		/// </summary>
		private void RefreshSelection () {
			if (GridCursor.instance) {
				GridObject selection = GridCursor.instance.gridObject;
				if (selection) {
					laboratory = selection.GetComponent<Laboratory> ();
				}
			}
		}

		private void RefreshHeader () {
			if (laboratory != null) {
				bool upgrading = laboratory.upgradeTroopDefinition != null;

				if (upgradingSet != null) {
					upgradingSet.SetActive (upgrading);
				}

				if (upgrading) {
					if (upgradingSprite != null) {
						upgradingSprite.sprite2D = laboratory.upgradeTroopDefinition.LoadTroopSprite ();
					}
					if (unitLabel != null) {
						// The label shows the level being reached, one above the player's current
						// level.
						int nextLevel = Game.instance.UnitLevel (laboratory.upgradeTroopDefinition) + 1;
						unitLabel.text = laboratory.upgradeTroopDefinition.name + "をLv" + nextLevel + "にアップグレード中";
					}
				}
			}
		}

		private void RefreshItems () {
			for (int i = 0; i < researchButtons.Length; i++) {
				ResearchButton button = researchButtons [i];
				button.laboratory = laboratory;
				button.UpdateDisplay ();
			}
		}

		public void Confirm (ResearchButton button) {
			troopInfoPanel.unitDefinition = button.definition;
			troopInfoPanel.Show();
		}

		/// <summary>
		/// Hides the info panel first, then upgrades the unit chosen in Confirm and refreshes so
		/// the header shows it as in progress.
		/// </summary>
		public void Research () {
			troopInfoPanel.Hide();
			if (laboratory && troopInfoPanel.unitDefinition != null) {
				laboratory.UpgradeTroop (troopInfoPanel.unitDefinition);
				Refresh ();
			}
		}

		public void FinishNow () {
			if (laboratory) {
				laboratory.FinishUpgradeNow ();
				Refresh ();
			} else {
				Debug.Log ("No Laboratory selected.");
			}
		}

		public void GoHome () {
			GuiController.instance.GoVillage ();
		}

		public void OnChangeLeader(){
			PushPanel<LeaderPanel>();
		}
	}
}
