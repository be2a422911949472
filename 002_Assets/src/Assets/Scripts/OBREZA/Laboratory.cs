/*
 * Runs troop research in a laboratory building: it checks whether a troop can be researched,
 * charges the cost or offers to cover a shortfall with gems, reports the start to the game server
 * and counts the research time down each frame. Start restores any research in progress from the
 * building's saved JSON. Update drives the countdown, which shows a HUD timer and, once it passes
 * zero, reports completion, raises the troop's level and clears the state. While
 * upgradeTroopDefinition is set, a second research cannot start. isUseGemToResearch carries a gem
 * payment chosen in the shortage dialog into a second UpgradeTroop call.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using SimpleJSON;

namespace OBREZA
{
	[RequireComponent (typeof(GridObject))]
	public class Laboratory : MapObjectController
	{
		/// <summary>
		/// When true, CanUpgradeTroop starts from true and only the barracks lock check can turn it
		/// false, and canFinishUpgradeNow returns true with no other checks.
		/// </summary>
		public bool alwaysAllowActions;
		/// <summary>
		/// Set by the shortage dialog after gems are paid, so the re-entered UpgradeTroop skips the
		/// resource check; it is reset once the start request is built.
		/// </summary>
		bool isUseGemToResearch = false;

		private void Awake ()
		{
		}

		private void Start ()
		{
			if (mapObject != null && mapObject.json != null) {
				JSONNode lab = mapObject.json ["lab"];
				if (lab != null) {
					// timeRemaining is stored as a string, so it is parsed here; a value that is
					// not a number makes float.Parse throw.
					float timeRemaining = float.Parse ((string)lab ["timeRemaining"]);
					upgradeTimeLeft = timeRemaining;
                    string troopType = (string)lab ["troopType"];
                    // The literal text "null" marks a lab with no research running; any other id
                    // resumes that troop's research.
                    if (troopType != "null")
                    {
                        upgradeTroopDefinition = UnitDatabase.instance.GetUnitById(troopType);
                    }
				}
			}
		}

        ResearchPanel _researchPanel;
        public ResearchPanel researchPanel {
            get {
                // Found by a scene search on first use and cached; a null result is searched for
                // again on the next access.
                if( _researchPanel == null ) {
                    _researchPanel = GameObject.FindObjectOfType<ResearchPanel>();
                }

                return _researchPanel;
            }
        }


		private void Update ()
		{
			UpdateUpgradingDelay ();
		}
        /// <summary>
        /// Non-null while research runs; the countdown, both upgrade methods and the finish-now
        /// checks test it.
        /// </summary>
        public UnitDefinition upgradeTroopDefinition {
            get;
            set;
        }
        public UnitDefinition selectedTroopDefinition {
            get { return troopUnitDefinition; }
        }

        public bool canUpgradeTroop {
            get { return CanUpgradeTroop (selectedTroopDefinition); }
        }
        // 研究のボタンを押せるかどうか
        public bool CanUpgradeTroop (UnitDefinition definition)
		{
			// Returns alwaysAllowActions unless no research is running, a troop is given and the
			// lab is built; even then a lab level below the requirement keeps that default, while
			// a high enough level makes the result depend only on the barracks lock.
			bool	canUpgrade	= alwaysAllowActions;

			if (!upgradeTroopDefinition && definition) {
				MapObject map = gridObject.mapObject;
				if (map && !map.underConstruction) {
                    // 現在の研究済み兵士の最大レベルを返す
					int nextLevel = Game.instance.UnitLevel (definition);

					// レベル 0 から研究可能
					int currentLevel = nextLevel - 1;

					// この施設のレベル
					int level = map.level;

					// 必要なラボラトリーレベル
					int requiredLaboratoryLevel = definition.GetRequirementValue (UnitUpgradeRequirementType.LaboratoryLevel,
				                                                               nextLevel + 1);
					// 対象兵士を研究する事が出来る施設レベルかどうか
					if (requiredLaboratoryLevel <= level) {
						UnitLevel unitLevel = definition.levels [currentLevel];
						Barracks publicClass = new Barracks();
						// The lock is checked on the highest-level barracks in the scene; with
						// equal levels the first one found is kept, because the comparison is
						// strict.
						Barracks[] barracks = GameObject.FindObjectsOfType<Barracks>();
						int	maxLevel = 0;
						foreach (Barracks result in barracks)
						{
							if (result.mapObject.level > maxLevel)
							{
								maxLevel = result.mapObject.level;
								publicClass = result;
							}
						}
						bool isLock = publicClass.IsUnitLocked(definition);
						canUpgrade = !isLock;
					}
				}
			}

			return canUpgrade;
		}

		public void UpgradeTroop ()
		{
			UpgradeTroop (selectedTroopDefinition);
		}
		/// <summary>
		/// Uses the level at the troop's current UnitLevel value, the same level UpgradeTroop takes
		/// the starting time from, and that value does not change until completion, so the HUD
		/// progress ratio matches.
		/// </summary>
		public float GetTroopUpgradeTime (UnitDefinition definition)
		{
			int		nextLevel	= Game.instance.UnitLevel (definition);
			UnitLevel	unitLevel	= definition.GetLevel (nextLevel);
			return unitLevel.researchTime;
		}

		/// <summary>
		/// Each failed check leaves a message in err, which is logged with an error sound at the
		/// end; success sends LAB_RESEARCH and starts the local countdown.
		/// </summary>
		public void UpgradeTroop (UnitDefinition definition)
		{
			string err = null;

			if (!upgradeTroopDefinition) {
				if (definition) {
					MapObject map = gridObject.mapObject;
					if (map && !map.underConstruction) {
                        // 現在の研究済み兵士の最大レベルを返す
                        int nextLevel = Game.instance.UnitLevel (definition);

                        // レベル 0 から研究可能
                        int currentLevel = nextLevel - 1;

						// この施設のレベル
						int level = map.level;


						// 必要なラボラトリーレベル
						int requiredLaboratoryLevel = definition.GetRequirementValue (UnitUpgradeRequirementType.LaboratoryLevel,
					                                                              nextLevel + 1);

						// The cost comes from levels indexed by nextLevel, while the lab-level
						// requirement is looked up with nextLevel + 1.
						UnitLevel unitLevel = definition.levels [nextLevel];
						// 対象兵士を研究する事が出来る施設レベルかどうか
						if (requiredLaboratoryLevel <= level) {
							// Skipped on the re-entered call after gems were paid, so the shortage
							// dialog is not shown a second time.
							if (!isUseGemToResearch && Game.instance.CanChargeResource (unitLevel.researchCostType, unitLevel.researchCost) == false) {
								MasterAudio.PlaySoundAndForget ("UI Error");

								// Only gold and elixir get a shortfall. Example: a cost of 1000
								// gold with 400 held and a rate of 250 gold per gem gives 600
								// missing and Ceil(2.4) = 3 gems. Other cost types leave the
								// shortfall at 0 and the gem cost as it was.
								float researchResourceInsufficient = 0;
								switch (unitLevel.researchCostType)
								{
									case ResourceType.Gold:	// ゴールド
										researchResourceInsufficient = unitLevel.researchCost - Game.instance.gold;
										GameController.instance.gemCostToBuyMissingResources =
											Mathf.Ceil(researchResourceInsufficient / GameConfig.GoldPerGem);
										break;

									case ResourceType.Elixir:	// エリクサー
										researchResourceInsufficient = unitLevel.researchCost - Game.instance.elixir;
										GameController.instance.gemCostToBuyMissingResources =
											Mathf.Ceil(researchResourceInsufficient / GameConfig.ElixirPerGem);
										break;
								}

								
								string strResourceInsufficient = Language.Get("buildResourceInsufficient", "UIStrings");
								string resultStringText = null;
								bool isEnoughGem = true;
								
								switch (unitLevel.researchCostType)
								{
									case ResourceType.Gold:	// ゴールド
										resultStringText = Language.Get("buildGoldInsufficientText", "UIStrings");
										break;
									case ResourceType.Elixir:	// エリクサー
										resultStringText = Language.Get("buildElixirInsufficientText", "UIStrings");
										break;
									case ResourceType.DarkElixir:	// ダークエリクサー
										resultStringText = Language.Get("buildDarkElixirInsufficientText", "UIStrings");
										break;
									case ResourceType.Gems:	// ジェム
										resultStringText = Language.Get("buildGemsInsufficientText", "UIStrings");
										break;
								}
								
								
								// A gem or dark elixir cost, or a gem balance below the computed
								// gem cost, switches the dialog to the gem-shortage text and makes
								// OK open the shop instead of paying.
								if (unitLevel.researchCostType == ResourceType.Gems || unitLevel.researchCostType == ResourceType.DarkElixir ||	// ジェムの時
								    Game.instance.gems < GameController.instance.gemCostToBuyMissingResources) { // もしくは保有ジェムが足りない時
									isEnoughGem = false;
									// 文字列差し替え
									resultStringText = Language.Get("buildGemsInsufficientText", "UIStrings");
								} else {
									// 文字列差し替え
									resultStringText = string.Format (resultStringText,
									                                    researchResourceInsufficient,
									                                    GameController.instance.gemCostToBuyMissingResources);
								}
								
								
								//リソースが足りません
								AlertPanel.Show (
									strResourceInsufficient,
									resultStringText,
									(bool ok) => {
										// OKボタンを押した時
										if (ok) {
											// 保有ジェムが足りないのならジェムショップを表示する
											if (!isEnoughGem) {
												ShopCategoryPanel shopPanel = GameObject.FindObjectOfType<ShopCategoryPanel>();
												if (shopPanel != null)
												{
													GuiController.instance.PushPanel(shopPanel);
												}
											} else {
												// ジェムを支払って研究を開始する
												isUseGemToResearch = true;
												// Paying the gems and re-entering with the flag set
												// lets the charge-or-flag test below pass even
												// though the resource charge itself fails.
												Game.instance.ChargeResource(ResourceType.Gems, GameController.instance.gemCostToBuyMissingResources);
												UpgradeTroop( definition );
												if( researchPanel != null ) {
													researchPanel.Refresh();
												}
											}
										}
									},
									true
								);
							}
                            // 兵士研究開始時
							if (Game.instance.ChargeResource (unitLevel.researchCostType, unitLevel.researchCost)
							    || isUseGemToResearch) {
								// With gems covering the shortfall, the whole held balance of gold
								// or elixir counts as spent and is set to zero.
								if(isUseGemToResearch) {
									switch (unitLevel.researchCostType)
									{
									case ResourceType.Gold:	// ゴールド
										Game.instance.gold = 0;
										break;
										
									case ResourceType.Elixir:	// エリクサー
										Game.instance.elixir = 0;
										break;
									}
								}
								
								// 研究開始を送信
								int mapObjectUniqueId = mapObject.uniqueId;
								string resultTroopType = definition.idString;
								// The gem flag and gem amount are copied into the request before
								// both are reset, so the next call starts without them.
								GSRequestData data = new GSRequestData ();
								data.AddNumber ("uniqueId", mapObjectUniqueId);
								data.AddString ("troopType", resultTroopType);
								data.AddBoolean ("isUseGemToResearch", isUseGemToResearch);
								data.AddNumber ("gemCostToBuyMissingResources", GameController.instance.gemCostToBuyMissingResources);
								isUseGemToResearch = false;
								GameController.instance.gemCostToBuyMissingResources = 0;

								if( researchPanel != null ) {
									researchPanel.Refresh();
								}

								GameClient.SendEventRequest ("LAB_RESEARCH", "EVENT_DATA", data);
                                MasterAudio.PlaySoundAndForget ("se_005");
								// Set after the request is sent; the countdown runs locally from
								// the level's research time and does not wait for a server reply.
								upgradeTroopDefinition = definition;
							    upgradeTimeLeft = definition.GetLevel (nextLevel).researchTime;
							}
                            // 研究に足りないリソース
                            else
                            {
                                // Also reached right after the shortage dialog opens, because the
                                // charge attempt still runs and fails; pressing OK later re-enters
                                // this method.
                                err = "Upgrading " + definition.name + " from level " + nextLevel + " requires " + unitLevel.researchCost + " " + unitLevel.costType + ".";
                            }
                        }
                        // ラボレベルが足りない
                        else {
                            err = "Upgrading " + definition.name + " from level " + nextLevel + " requires laboratory level " + requiredLaboratoryLevel + ".";
                        }
                    }
                    // 研究施設が工事中
                    else {
                        err = "Can not upgrade " + definition.name + " as this laboratory is under construction.";
                    }
                }
                else {
                    err = "Can not upgrade " + definition.name + " as it has no building definition.";
                }
            }
            else {
                err = "Currently upgrading " + upgradeTroopDefinition.name + ".";
            }

            if (err != null) {
                Debug.Log (err);
                MasterAudio.PlaySoundAndForget ("UI Error");
            }
        }

        /// <summary>
        /// Seconds of research left: restored in Start, set when research starts and zeroed on
        /// completion.
        /// </summary>
        public float upgradeTimeLeft;
        void UpdateUpgradingDelay ()
        {
            if (upgradeTroopDefinition) {
                MapObject map = gridObject.mapObject;
                // The countdown pauses while the lab itself is under construction.
                if (!map.underConstruction) {

                    upgradeTimeLeft -= Time.deltaTime;
                    // CompletedUpgrading zeroes the time and clears the troop, so the timer branch
                    // below is skipped on this frame.
                    if (upgradeTimeLeft < 0) {
                        CompletedUpgrading ();
                    }

                    if( upgradeTimeLeft > 0 ) {
                        // 表示オブジェクトがない場合は作る
                        if( hudTimer == null ) {
                            SetupTimerPopup();
                        }

                        hudTimer.time = upgradeTimeLeft;
                        float finishTime = GetTroopUpgradeTime(upgradeTroopDefinition);
                        // Progress ratio: with 60 s in total and 15 s left, (60 - 15) / 60 = 0.75.
                        hudTimer.rate = (finishTime - upgradeTimeLeft) / finishTime;
                        if (hudTimer.isShowingTimer==false) {
                            hudTimer.ShowTimer();
                        }
                    }
                    else if( hudTimer != null ) {
                        if( hudTimer.isShowingTimer ) {
                            hudTimer.HideTimer();
                        }

                        ReleaseTimerPopup();
                    }
                }
            }
        }

        /// <summary>
        /// isFinishNow only chooses which event is reported; in both cases the level is raised and
        /// the state is cleared at once, without waiting for the server.
        /// </summary>
        private void CompletedUpgrading ( bool isFinishNow = false)
        {
            MasterAudio.PlaySoundAndForget ("se_021");

			// 完了を送信
			int mapObjectUniqueId = mapObject.uniqueId;
			GSRequestData data = new GSRequestData ();
			data.AddNumber ("uniqueId", mapObjectUniqueId);
			
			// 通常終了
			if (isFinishNow == false) {
				// Only the normal finish has an error handler, which shows a server-error alert.
				GameClient.SendEventRequest ("LAB_RESEARCH_FINISHED", "EVENT_DATA", data, (response) => {
				}, (errorResponse) => {
					AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText");
				});
			}
			// 即終了
			else {
				GameClient.SendEventRequest ("LAB_FINISH_NOW", "EVENT_DATA", data);
			}



            IncrementLevel ();
            upgradeTimeLeft = 0;
            upgradeTroopDefinition = null;

            if( hudTimer != null ) {
                if( hudTimer.isShowingTimer ) {
                    hudTimer.HideTimer();
                }

                ReleaseTimerPopup();
            }
        }

        public bool canFinishUpgradeNow {
            get {
                // The gem price is Game.FinishNowCost of the remaining time, the same amount
                // FinishUpgradeNow charges.
                bool result = alwaysAllowActions
                            || (upgradeTroopDefinition && !gridObject.mapObject.underConstruction
                                && Game.instance.CanChargeResource( ResourceType.Gems,
                                        Game.FinishNowCost( upgradeTimeLeft ) ) );
                return result;
            }
        }


        public void FinishUpgradeNow ()
        {
            string err = null;

            if (upgradeTroopDefinition && !gridObject.mapObject.underConstruction) {
                float delay = Game.FinishNowCost( upgradeTimeLeft );
                // If the gem charge fails, nothing changes and the research keeps counting down.
                if (Game.instance.ChargeResource (ResourceType.Gems, delay)) {
                    CompletedUpgrading ( true );
				}
			}

			if (err != null) {
				Debug.Log (err);
				MasterAudio.PlaySoundAndForget ("UI Error");
			}
		}

		/// <summary>
		/// Must run before upgradeTroopDefinition is cleared, because it reads that value.
		/// </summary>
		private void IncrementLevel ()
		{
            Game.instance.IncrementUnitLevel (upgradeTroopDefinition);
		}
		
		#region 兵士研究スロット表示
		/// <summary>
		/// Read through selectedTroopDefinition, so canUpgradeTroop and the parameterless
		/// UpgradeTroop act on this troop.
		/// </summary>
		public  UnitDefinition	troopUnitDefinition;
		#endregion
	}
}
