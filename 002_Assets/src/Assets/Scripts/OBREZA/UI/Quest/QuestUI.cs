/*
 * Connects the quest map to the overlay and the attack button. While enabled, it subscribes to the
 * map's node-selection actions, passes the selected node to the overlay, and enables the attack
 * button only for unlocked nodes. On Start it hides the load transition and, on CampaignMap when
 * the "CampaignTutorial" flag is absent, runs a one-time tutorial.
 */
using System.Collections;
using UnityEngine;

namespace OBREZA.UI.Quest {
	
	public class QuestUI : MonoBehaviour {
		[SerializeField] private Map map;
		[SerializeField] private Overlay overlay;
		[SerializeField] private UIButton attackButton;
		
		private void OnEnable() {
			if (map != null) {
				map.OnNodeSelectedAction += OnNodeSelected;
				
				map.OnEventNodeSelectedAction += OnEventNodeSelected;
			}
		}
		
		/// <summary>
		/// Mirrors OnEnable so that a disabled QuestUI keeps no subscriptions on the map.
		/// </summary>
		private void OnDisable() {
			if (map != null) {
				map.OnNodeSelectedAction -= OnNodeSelected;
				
				map.OnEventNodeSelectedAction -= OnEventNodeSelected;
			}
		}
		
		private void Start() {
			if (LevelLoader.instance) {
				LevelLoader.instance.loadTransitionPanel.Hide();
			}
			
			bool hasDoneTutorial = Game.instance.GetFlag("CampaignTutorial") != null;
			if (!hasDoneTutorial && Application.loadedLevelName == "CampaignMap") {
				StartCoroutine(CampaignTutorial());
			}
		}
		
		/// <summary>
		/// Plays quest_01 and quest_02, waits for the dialogue panel to fade out completely, then
		/// points the arrow at the attack button. The flag is set only after that button has been
		/// clicked.
		/// </summary>
		private IEnumerator CampaignTutorial() {
			yield return Tutorial.DoTutorialSeries("quest", 2);
			while (Tutorial.instance.alpha != 0) {
				yield return null;
			}
			
			Vector3 offset = Vector3.zero;
			UISprite sprite = attackButton.GetComponent<UISprite>();
			if ( sprite != null ) {
				// The arrow is offset by half the sprite's height and rotated 180 degrees.
				offset = new Vector3 (0, sprite.height * 0.5f, 0);
			}
			yield return StartCoroutine(Tutorial.ShowTutorialArrow(attackButton, offset, 180));
			Game.instance.SetFlag("CampaignTutorial");
		}
		
		private void OnNodeSelected(ScenarioNode node) {
			// GameConfig.singleplayerMap is updated here even when no overlay is attached.
			GameConfig.singleplayerMap = node.scenarioIndex;
			
			if (overlay != null) {
				overlay.node = node;
			}
			
			if (node.IsLocked) {
				attackButton.isEnabled = false;
			}
			else {
				attackButton.isEnabled = true;
			}
		}
		
		private void OnEventNodeSelected(EventMapNode node) {
			GameConfig.eventMap = node.mapShortCode;
			
			if (overlay != null) {
				overlay.eventNode = node;
			}
			
			if (node.IsLocked) {
				attackButton.isEnabled = false;
			}
			else {
				attackButton.isEnabled = true;
			}
		}
	}
}
