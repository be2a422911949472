/*
 * Shows a confirmation view for researching a unit. Assigning definition loads the unit's icon and
 * fills the labels and sliders with current and next-level stats, the research cost and the
 * research time. Update tracks visibility through the panel's alpha instead of enable callbacks,
 * and keeps isEnabled in step with it.
 */
using System.Collections.Generic;

using UnityEngine;

namespace OBREZA {
	[RequireComponent(typeof(UIPanel))]
	public class ResearchConfirmationPanel : PanelController {
		[SerializeField]
		private UILabel levelLabel;
		[SerializeField]
		private UILabel attackTypeLabel;
		[SerializeField]
		private UILabel capacityCostLabel;
		[SerializeField]
		private UILabel trainingTimeLabel;
		[SerializeField]
		private UILabel attackAreaLabel;
		[SerializeField]
		private UILabel attackRangeLabel;
		[SerializeField]
		private UILabel movementSpeedLabel;
		[SerializeField]
		private UILabel preferTargetLabel;

		[SerializeField]
		private UILabel hpLabel;
		[SerializeField]
		private UILabel atkLabel;
		[SerializeField]
		private UILabel costLabel;

		[SerializeField]
		private UILabel levelUpTimeLabel;

		[SerializeField]
		private StatusDoubleSlider hpSlider;
		[SerializeField]
		private StatusDoubleSlider attackSlider;
		[SerializeField]
		private StatusDoubleSlider costSlider;

		[SerializeField]
		private UI2DSprite iconSprite;

		[SerializeField]
		private CostView costView;

		private static Dictionary<string,int> ud;

		private Laboratory laboratory;

		/// <summary>
		/// True while the panel's alpha is non-zero; Update sets it each frame.
		/// </summary>
		private bool isEnabled = false;

		private void OnFakeEnable () {
			isEnabled = true;
		}

		private void OnFakeDisable () {
			isEnabled = false;
		}
		private void Start () {
		}

		public void Dismiss () {
			Hide();
		}
		private void Update () {
			if (panel.alpha == 0 && isEnabled) {
				OnFakeDisable ();
			}
			if (panel.alpha != 0 && !isEnabled ) {
				OnFakeEnable ();
			}

		}
		UnitDefinition _definition;
		/// <summary>
		/// The setter does all the work, so each assignment refreshes the whole panel. It reads the
		/// player's level for the unit from Game, so it expects a non-null definition.
		/// </summary>
		public UnitDefinition definition {
			get {
				return _definition;
			}
			set {
				_definition = value;
				// nlevel is the player's current level for this unit, and level is one less. At
				// level 3, levels[2] gives the cost and training time shown, and levels[3] gives
				// the research cost, the research time and the upper cost fill.
				int nlevel = Game.instance.UnitLevel (_definition);
				int level = nlevel - 1;

				// Ids not listed here leave the icon as it was.
				switch (_definition.idString)
				{
				case "buna":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_001_100").sprite;
					break;
				case "eno":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_002_100").sprite;
					break;
				case "name":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_003_100").sprite;
					break;
				case "mai":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_004_100").sprite;
					break;
				case "eri":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_005_100").sprite;
					break;
				case "huku":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_006_100").sprite;
					break;
				case "kiku":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_007_100").sprite;
					break;
				case "masyu":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_008_100").sprite;
					break;
				case "tru":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_009_100").sprite;
					break;
				case "matu":
					iconSprite.sprite2D = Resources.Load<SpriteRenderer>("UI/unit_010_100").sprite;
					break;								
				}



				if (costView) {
					UnitLevel tmpUI = _definition.levels [nlevel];
					costView.SetCost (tmpUI.researchCostType, tmpUI.researchCost);
				}

				hpLabel.text = _definition.GetProperty (UnitPropertyType.Hitpoints, nlevel).ToString ();
				// Each slider shows the stat as a fraction of its max-level value: fillLow for the
				// current level and fillHigh for the next.
				hpSlider.fillLow = _definition.GetProperty (UnitPropertyType.Hitpoints, nlevel) / _definition.GetProperty (UnitPropertyType.Hitpoints, _definition.maxLevel - 0);
				hpSlider.fillHigh = _definition.GetProperty (UnitPropertyType.Hitpoints, nlevel + 1) / _definition.GetProperty (UnitPropertyType.Hitpoints, _definition.maxLevel - 0);

				atkLabel.text = _definition.GetProperty (UnitPropertyType.Damage, nlevel).ToString ();
				attackSlider.fillLow = _definition.GetProperty (UnitPropertyType.Damage, nlevel) / _definition.GetProperty (UnitPropertyType.Damage, _definition.maxLevel);
				attackSlider.fillHigh = _definition.GetProperty (UnitPropertyType.Damage, nlevel + 1) / _definition.GetProperty (UnitPropertyType.Damage, _definition.maxLevel);


				costLabel.text = _definition.levels [level - 0].cost.ToString ();
				// Cost fractions use levels[maxLevel-1] as the maximum. For example, costs of 100
				// now, 150 next and 400 at the maximum give fills of 0.25 and 0.375.
				costSlider.fillLow = (float)(_definition.levels [level - 0].cost) / (float)_definition.levels [_definition.maxLevel - 1].cost;
				costSlider.fillHigh = (float)(_definition.levels [nlevel].cost) / (float)_definition.levels [_definition.maxLevel - 1].cost;

				// Shown as current level over maximum level, for example "3/10".
				levelLabel.text = nlevel + "/" + _definition.maxLevel;
				capacityCostLabel.text = _definition.GetProperty (UnitPropertyType.CapacityCost, nlevel).ToString ();
				trainingTimeLabel.text = _definition.levels [level - 0].time.ToString ();
				attackRangeLabel.text = _definition.GetProperty (UnitPropertyType.AttackRange, nlevel).ToString ();
				movementSpeedLabel.text = _definition.GetProperty (UnitPropertyType.MovementSpeed, nlevel).ToString ();

				// Splits researchTime, in seconds, into whole hours and leftover minutes, then
				// whole days. For example, 95400 gives 26 hours, 30 minutes and 1 day, shown as "
				// 1d 2H 30M". Under 24 hours the day part is left out, as in "5H 10M".
				int hours = (int)(_definition.levels [nlevel].researchTime / (60 * 60));
				float secstemp = (float)(_definition.levels [nlevel].researchTime % (60 * 60));
				int mins = (int)(secstemp / 60);

				int deys = (int)((float)hours / 24.0f);

				if (deys > 0) {
					levelUpTimeLabel.text = "   " + deys + "d " + (hours - (deys * 24)) + "H " + mins + "M";
				} else {
					levelUpTimeLabel.text = hours + "H " + mins + "M";
				}


			}
		}



	}
}
