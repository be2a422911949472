/*
 * Runs one troop button on the training screen, resolving its unit definition from troopId through
 * the unit database on every access. Each frame it resets the idle eye sprite and tints the button
 * by state: near black and untappable when quest-locked, half gray when elixir is below the
 * level-1 cost, full colour otherwise. Presses pass the unit to the training panel's press flags
 * unless the button is in Info mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace OBREZA.UI.Main.Training
{
	public class TroopButton : MonoBehaviour 
	{
		/// <summary>
		/// Cast to int as the display customizer's index, so declaration order is index order: Cost
		/// 0, Count 1, Info 2.
		/// </summary>
		public enum DisplayMode 
		{
			Cost = 0,
			Count,
			Info
		}
		
		[SerializeField]
		private UISprite illustrationSprite;
		[SerializeField]
		private UISprite eyes;
		[SerializeField]
		private UISpriteAnimation eyesAnimation;
		[SerializeField]
		private SimpleCustomizer displayModeCustomizer;
		[SerializeField]
		private UILabel trainingCost;
		[SerializeField]
		private UILabel trainingCount;
        [SerializeField]
        private GameObject serifu;

		[TroopIndexAttribute]
		public string troopId;

		private int _number;
		private DisplayMode _displayMode;

		public UnitDefinition unitDefinition 
		{
			get { 
				return UnitDatabase.instance.GetUnitById(troopId); 
			}
		}

		/// <summary>
		/// Maps the unit's id string to a sprite base name; unknown ids, or no definition, give an
		/// empty string.
		/// </summary>
		public string spriteName
		{	
			get {
				string name = string.Empty;
				
				if (unitDefinition) {
					switch (unitDefinition.idString) {
					case "buna":
						name = "sd_001";
						break;
					case "eno":
						name = "sd_003";
						break;
					case "name":
						name = "sd_002";
						break;
					case "eri":
						name = "sd_005";
						break;
					case "huku":
						name = "sd_006";
						break;
					case "mai":
						name = "sd_007";
						break;
					case "kiku":
						name = "sd_008";
						break;
					case "masyu":
						name = "sd_010";
						break;
					case "matu":
						name = "sd_009";
						break;
					case "tru":
						name = "sd_004";
						break;
					}
				}
				
				return name;
			}
		}

		public int number 
		{
			set { 
				_number = value;
			}
		}

		void Start ()
		{
			trainingCost.text = unitDefinition.levels[0].cost.ToString();
		}

		void Update ()
		{
			// While the eye animation is idle, its sprite is held on the first eye frame, e.g.
			// "buna" shows "sd_001_eye_001".
			if (eyesAnimation && !eyesAnimation.isPlaying) {
				eyesAnimation.GetComponent<UISprite>().spriteName = spriteName + "_eye_001";
			}

			// Runs every frame, so these colours and collider states override any set elsewhere
			// between frames.
			if(unitDefinition.isLockedByQuest)
			{
				illustrationSprite.color = new Color(0.05f, 0.05f, 0.05f);
				eyes.color = new Color(0.05f, 0.05f, 0.05f);
				collider.enabled = false;
                serifu.gameObject.SetActive(false);
			}
			else if(Game.instance.elixir < unitDefinition.GetLevel(1).cost)
			{
				illustrationSprite.color = new Color(0.5f, 0.5f, 0.5f);
				eyes.color = new Color(0.5f, 0.5f, 0.5f);
				collider.enabled = true;
                serifu.gameObject.SetActive(true);
			}
			else
			{
				illustrationSprite.color = new Color(1f, 1f, 1f);
				eyes.color = new Color(1f, 1f, 1f);
				collider.enabled = true;
                serifu.gameObject.SetActive(true);
			}
		}

		IEnumerator PlayAnimation (UISpriteAnimation anim)
		{
			anim.loop = false;
			anim.framesPerSecond = 10;
			anim.enabled = true;

			TrainingPanel panel = FindObjectOfType<TrainingPanel>();
			// A unit the barracks reports as locked is grayed out and made untappable, and the
			// coroutine ends before looping.
			if (panel != null && panel.barracks.IsUnitLocked(unitDefinition)) {
				illustrationSprite.color = Color.gray;
				anim.GetComponent<UISprite>().color = Color.gray;
				collider.enabled = false;
				yield break;
			}

			while (true) {
				anim.ResetToBeginning();
				// Integer Random.Range excludes its maximum, so the animation restarts every 1 to
				// 5 seconds.
				var delay = Random.Range(1, 6);
				yield return new WaitForSeconds(delay);
			}
		}

		public void SetDisplayMode (DisplayMode displayMode)
		{
			_displayMode = displayMode;
			if (displayModeCustomizer) {
				displayModeCustomizer.index = (int)displayMode;

				animation.Play("SDSwitchMode");
			}
		}

		public void ResetCount ()
		{
			if (trainingCount) {
				trainingCount.text = "0体";
			}
		}

		public void UpdateCount (TrainingQueueItem queueItem)
		{
			// Only the queue item for this button's unit updates the count, e.g. 4 becomes "4体".
			if (queueItem.troopUnitDefinition == unitDefinition && trainingCount) {
				trainingCount.text = queueItem.count + "体";
			}
		}

		void OnPress (bool pressed)
		{
			// A press outside Info mode plays the tap animation and records this unit on the
			// training panel with a one-second first delay. A release, or a press in Info mode,
			// only clears troopPressed.
			if (pressed && _displayMode != DisplayMode.Info) {
				animation.Play("SDTap");
				GuiController.instance.trainingPanel.trainFirstTroop = true;
				GuiController.instance.trainingPanel.firstDelay = 1f;
				GuiController.instance.trainingPanel.troopPressed = true;
				GuiController.instance.trainingPanel.troopPressedDefinition = unitDefinition;
			} else {
				GuiController.instance.trainingPanel.troopPressed = false;
			}
		}
	}
}
