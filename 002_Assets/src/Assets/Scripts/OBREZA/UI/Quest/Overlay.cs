/*
 * Shows the details of the selected campaign or event map node and starts the attack for it.
 * Setting node or eventNode writes the choice into GameConfig and fills the title and description.
 * For scenarios it also lists the remaining loot and the reward troop, and for boss scenarios it
 * animates in a boss illustration through the "Show" animator flag. OnAttack then either loads an
 * event battle scene, sends a paid-unlock request to GameSparks, or loads the single-player
 * battle. Start fills in the player's name, clan and league icon, and selects firstNode when
 * CampaignMap opens with nothing chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SimpleJSON;
using UnityEngine;

namespace OBREZA.UI.Quest {
	
	public class Overlay : PanelController {
		[SerializeField] private UILabel titleLabel;
		[SerializeField] private UILabel descriptionLabel;
		[SerializeField] private UIGrid resourceGrid;
		[SerializeField] private GameObject firstResourceItem;

		[SerializeField]
		UILabel playerDisplayName;
		[SerializeField]
		UILabel playerClanName;
		[SerializeField]
		UISprite leagueIcon;
		[SerializeField]
		UISprite playerClanIcon;
		
		[SerializeField] UI2DSprite bossSprite;
#pragma warning disable 414
		[SerializeField] UISprite troopIcon;
		[SerializeField] UILabel troopName;
#pragma warning restore

		[SerializeField]
		ScenarioNode firstNode;

		public Animator _animator;
		
		[SerializeField] Map map;
		
		private EventMapNode _eventNode;
		public EventMapNode eventNode
		{
			set
			{
				_eventNode = value;
				
				//ロード時にパラメータとして使っているので、ここでセットしとく
				GameConfig.eventMap = value.mapShortCode;
				GameConfig.eventMapIndex = value.mapIndex;
				
				if (titleLabel)
				{
					titleLabel.text = value.mapName;
				}

				if (descriptionLabel)
				{
					descriptionLabel.text = value.mapDescription;
				}
			}
		}
		
		private ScenarioNode _node;
		public ScenarioNode node {
			set {
				_node = value;
				
				GameConfig.singleplayerMap = value.scenarioIndex;
				
				if (titleLabel) {
					titleLabel.text = _node.scenario.title;
				}
				
				if (descriptionLabel) {
					descriptionLabel.text = _node.scenario.description;
				}
				
				// The items come from the resources property, which reads _node, so _node has to
				// be assigned before this point.
				if (resourceGrid && firstResourceItem) {
					PopulateItems(resources, firstResourceItem, resourceGrid);
				}
				 
				//報酬ユニットの表示
				troopIcon.gameObject.SetActive(false);
				troopName.text = "なし";
				
				// Every troop is scanned. A troop that unlocks after this scenario, while the
				// scenario isn't yet complete, is shown as the reward, and the last match wins. If
				// none matches, "なし" stays.
				var unitIds = UnitDatabase.instance.GetUnitIdsForType(UnitType.Troop);
				
				foreach (var unitId in unitIds)
				{
					UnitDefinition unit = UnitDatabase.instance.GetUnitById(unitId);
					if(unit.unlocksAfterScenario && unit.scenarioName.Equals(_node.scenario.name) && !_node.scenario.IsComplete){
						
						troopName.text = unit.name;
						troopIcon.gameObject.SetActive(true);
						troopIcon.spriteName = unit.iconName;
					}
				}
				
				if (_node.scenario.type == ScenarioType.TakenokoBoss || 
				    _node.scenario.type == ScenarioType.KinokoBoss)
				{
					// If a boss is already showing, the flag is cleared and ShowBoss runs 0.25 s
					// later, so the hide animation plays before the new sprite is swapped in.
					if (_animator.GetBool("Show"))
					{
						_animator.SetBool("Show", false);
						Invoke("ShowBoss",0.25f);
					}else{
						ShowBoss();
					}
				}else{
					// Non-boss scenarios hide the boss illustration.
					_animator.SetBool("Show", false);
				}
				
			}
		}		

		void ShowBoss(){
			
			// The previous boss sprite is unloaded before Illustrations/<boss>/<boss>_main is
			// loaded. A node with no boss keeps the old sprite but still sets Show.
			if (!string.IsNullOrEmpty(_node.boss))
			{
				Sprite oldSprite = bossSprite.sprite2D;
				bossSprite.sprite2D  = null;
				Resources.UnloadAsset(oldSprite);
				bossSprite.sprite2D = Resources.Load("Illustrations/"+_node.boss+"/"+_node.boss+"_main",typeof(Sprite)) as Sprite;
			}
				
			_animator.SetBool("Show", true);
		}

		
		void Start(){
			if (playerDisplayName)
			{
				playerDisplayName.text = Game.instance.villageInfoSource.playerDisplayName;
			}
			if (playerClanName)
			{
				playerClanName.text = Game.instance.villageInfoSource.playerClanName;
			}
			if (playerClanIcon)
			{
				playerClanIcon.spriteName = Game.instance.villageInfoSource.playerClanIconSpriteName;
			}
			
			// firstNode is selected only on CampaignMap, and only when no node was assigned
			// earlier.
			if (_node == null && Application.loadedLevelName == "CampaignMap")
			{
				node = firstNode;
			}

			UpdateLeagueInfo();
		}
		
		public void UpdateLeagueInfo(){
			
			leagueIcon.gameObject.SetActive(true);
			leagueIcon.alpha = 1;
			
			// A league name not listed here gets the first icon at half alpha.
			switch(Game.instance.playerLeagueName){
			case "Bronze":
				leagueIcon.spriteName = "mark_league_001_60";
				break;
			case "Silver":
				leagueIcon.spriteName = "mark_league_002_60";
				break;
			case "Gold":
				leagueIcon.spriteName = "mark_league_003_60";
				break;
			case "Elite":
				leagueIcon.spriteName = "mark_league_004_60";
				break;
			case "Challenger":
				leagueIcon.spriteName = "mark_league_005_60";
				break;
			case "Expert":
				leagueIcon.spriteName = "mark_league_006_60";
				break;
			default:
				leagueIcon.spriteName = "mark_league_001_60";
				leagueIcon.alpha = 0.5f;
				break;
				}
		}
		
		/// <summary>
		/// Always yields two items: first a default-typed item for gold, then an elixir item. Each
		/// holds what is left to take, which is the available amount minus the amount stored in
		/// this scenario's campaign data. Example: 1000 gold with 400 stored yields 600; 1000 with
		/// 1200 stored yields an amount of 0.
		/// </summary>
		IEnumerable<Resource.Data> resources {
			get {

				float availableGold = _node.scenario.availableGold;
				float availableElixir = _node.scenario.availableElixir;
				JSONNode state = Game.instance.GetCampaignData("scenarioMap_" + _node.scenario.id);
				if(state != null){
					availableGold -= state["gold"].AsFloat;
					availableElixir -= state["elixir"].AsFloat;
				}

				if (availableGold > 0){
					yield return new Resource.Data { amount = availableGold };
				}else{
					yield return new Resource.Data();
				}
				
				if (availableElixir > 0){
					yield return new Resource.Data { type = ResourceType.Elixir, amount = availableElixir };
				}else{
					yield return new Resource.Data { type = ResourceType.Elixir, amount = 0 };
				}
			}
		}
		
		public void OnAttack() {
			// Event maps take priority. An eventType other than Rescue or Ranking returns without
			// loading anything.
			if (GameConfig.eventMap != string.Empty)
			{
				switch (GameConfig.eventType)
				{
					case "Rescue":
						LevelLoader.LoadLevel("RescueEventBattle", true, true);
						break;
					case "Ranking":
						LevelLoader.LoadLevel("RankingEventBattle", true, true);
						break;
				}
				return;
			}

			if (_node == null) return;
			
			// Money scenarios are unlocked by paying rather than by attacking: their costs are
			// sent as a PVE_UNLOCK log event.
			if (_node.scenario.type == ScenarioType.Money)
			{
				var request = new LogEventRequest();
				request.SetEventKey("PVE_UNLOCK");
				      
				var data = new GSRequestData();
				      
				data.AddString("scenarioId", _node.scenario.key);
				data.AddNumber("gold", _node.scenario.goldCost);
				data.AddNumber("elixir", _node.scenario.elixirCost);
				data.AddNumber("darkElixir", _node.scenario.darkElixirCost);
				data.AddNumber("gems", _node.scenario.gemCost);

				request.SetEventAttribute("EVENT_DATA", data);
			
				// Input stays blocked for the duration of the request and is unblocked in both
				// callbacks.
				BusyPanel.Block();
				request.Send((response) => {
					// On success, the local resource totals are reduced by the same costs, the
					// scenario is recorded in campaign data so it is open next time, and then all
					// nodes refresh.
					BusyPanel.Unblock();

					//ローカルに持ってたデータ更新
					Game.instance.gold -= _node.scenario.goldCost;
					Game.instance.elixir -= _node.scenario.elixirCost;
					Game.instance.darkElixir -= _node.scenario.darkElixirCost;
					Game.instance.gems -= _node.scenario.gemCost;
									
					//次回に通すため
					Game.instance.SetCampaignData(_node.scenario.key, 3, _node.scenario.goldCost, _node.scenario.elixirCost, _node.scenario.darkElixirCost);
					
					ScenarioNode.UpdateAllNodes();		
				
				}, (errorResponse) => {
					// The error path only unblocks input; local resources and campaign data stay
					// unchanged.
					BusyPanel.Unblock();
					
				});
			}
			else{
				// Any other scenario type starts the battle scene; the node setter has already
				// stored the map in GameConfig.singleplayerMap.
				LevelLoader.LoadLevel("SingleplayerAttack", true, true);
			}
		}
		
		
		
		public void GoHome() {
			LevelLoader.LoadLevel("Main", true);
		}
	}

}
