/*
 * Drives the post-battle result panel from game messages it receives while enabled. On battle
 * start it records the resources the battle controller offers and switches on the objects for the
 * battle mode, shifting resource layouts for some modes. On battle finish it sets the star-rating
 * variant and fills the hero and troop grids, league and division bonus info, acquired resource
 * and trophy labels, and event point areas. The possible* snapshot taken at start gates both
 * resource enumerators. Home sets isGoHome and then raises HomeAction.
 */
using UnityEngine;
using System.Collections;
using Apex.Services;
using System.Collections.Generic;
using System.Linq;
using Apex;
using PathologicalGames;
using OBREZA;
using OBREZA.UI;

public class Result : AnimatedPanel, IHandleMessage<GameMessage>
{
	[SerializeField]
	private SimpleCustomizer resultCustomizer;
	[SerializeField]
	private UIGrid acquiredResourceGrid;
	[SerializeField]
	private GameObject firstAcquiredResource;
	[SerializeField]
	private UIGrid heroGrid;
	[SerializeField]
	private GameObject firstHero;
	[SerializeField]
	private UIGrid troopGrid;
	[SerializeField]
	private GameObject firstTroop;
	[SerializeField]
	private UI2DSprite illustration;
	[SerializeField]
	private UILabel goldLabel;
	[SerializeField]
	private UILabel elixirLabel;
	[SerializeField]
	private UILabel darkElixirLabel;
	[SerializeField]
	private UISprite leagueIcon;
	[SerializeField]
	private UIGrid acquiredGrid;
	[SerializeField]
	private UILabel acquiredGoldLabel;
	[SerializeField]
	private UILabel acquiredElixirLabel;
	[SerializeField]
	private UILabel acquiredDarkElixirLabel;
	[SerializeField]
	private UILabel acquiredTrophiesLabel;
	[SerializeField]
	private GameObject acquiredDarkElixir;
	[SerializeField]
	private GameObject acquiredTrophies;
	[SerializeField]
	private GameObject divisionBonusArea;
	[SerializeField]
	private GameObject rankingEventPointsArea;
	[SerializeField]
	private GameObject go_RankingEventDetails;
	[SerializeField]
	private UILabel thisBattlePoints;
	[SerializeField]
	private UILabel totalPoints;
	[SerializeField]
	private GameObject go_RankDisplay;
	public UILabel rankLabel;

	[SerializeField]
	private GameObject[] completeVictoryObjects;
	[SerializeField]
	private GameObject[] victoryObjects;
	[SerializeField]
	private GameObject[] defeatObjects;

	/// <summary>
	/// Set true only by Home and reset in Awake; HomeAction handlers can already read it when the
	/// event fires.
	/// </summary>
	public bool isGoHome;
	public event System.Action HomeAction;

	/// <summary>
	/// Captured in OnDidStartBattle and zero until then, which makes both resource enumerators
	/// yield nothing.
	/// </summary>
	private float possibleGold;
	private float possibleElixir;
	private float possibleDarkElixir;

	void Awake ()
	{
		isGoHome = false;
	}

	// Use this for initialization
	void Start ()
	{
		// The illustration stays unchanged when no secretary leader hero exists.
		var hero = Game.instance.GetHeroLeader(LeaderType.Secretary);
		if (hero != null) {
			illustration.sprite2D = hero.definition.LoadMainSprite();
		}
	}

	void OnEnable ()
	{
		// Subscribing only while enabled means a disabled panel misses battle start and finish and
		// keeps its previous contents.
		GameServices.messageBus.Subscribe<GameMessage>(this);
	}

	void OnDisable ()
	{
		GameServices.messageBus.Unsubscribe<GameMessage>(this);
	}

	public void Handle (GameMessage message)
	{
		switch (message.type) {
		case GameMessage.Type.DidStartBattle:
			OnDidStartBattle();
			break;
		case GameMessage.Type.DidFinishBattle:
			OnDidFinishBattle();
			break;
		}
	}

	private void OnDidStartBattle ()
	{
		var battleController = Game.instance.battleController;
		
		if (battleController != null) {
			possibleGold = battleController.availableGold;
			possibleElixir = battleController.availableElixir;
			possibleDarkElixir = battleController.availableDarkElixir;

			Customize(battleController.mode);
		}
	}

	private void OnDidFinishBattle ()
	{
		var battleController = Game.instance.battleController;

		if (battleController != null) {

			// The star rating is used directly as the result customizer's index, e.g. 2 stars
			// selects variant 2.
			var starRating = battleController.starRating;
			if (resultCustomizer != null) {
				resultCustomizer.index = starRating;
			}
			
			// Heroes
			var heroList = new List<HeroValuePair>();
			// Copies the spawned hero pairs into a list so they can be passed to PopulateItems as
			// an array, the same way the troops are.
			foreach (var pair in battleController.spawnedHeroes) {
				heroList.Add(pair);
			}
			PopulateItems(heroList.ToArray(), firstHero, heroGrid);
			
			// Troops
			PopulateItems(battleController.spawnedTroops, firstTroop, troopGrid);

			UpdateLeagueInfo();

			// Acquired figures come from the replay controller when one exists (totals in editor
			// mode, acquired amounts otherwise), and from the battle controller's totals when it
			// does not. Each is shown with no decimals, and the dark elixir entry appears only
			// when its amount is above zero.
			if (BattleReplayController.instance != null) {
				if (Game.editorMode) {
					acquiredGoldLabel.text = BattleReplayController.instance.totalGold.ToString("0");
					acquiredElixirLabel.text = BattleReplayController.instance.totalElixir.ToString("0");
					acquiredDarkElixirLabel.text = BattleReplayController.instance.totalDarkElixir.ToString("0");
					
					acquiredDarkElixir.SetActive(BattleReplayController.instance.totalDarkElixir > 0f);
				} else {
					acquiredGoldLabel.text = BattleReplayController.instance.acquiredGold.ToString("0");
					acquiredElixirLabel.text = BattleReplayController.instance.acquiredElixir.ToString("0");
					acquiredDarkElixirLabel.text = BattleReplayController.instance.acquiredDarkElixir.ToString("0");

					acquiredDarkElixir.SetActive(BattleReplayController.instance.acquiredDarkElixir > 0f);
				}
			} else {
				acquiredGoldLabel.text = Game.instance.battleController.totalGold.ToString("0");
				acquiredElixirLabel.text = Game.instance.battleController.totalElixir.ToString("0");
				acquiredDarkElixirLabel.text = Game.instance.battleController.totalDarkElixir.ToString("0");
				
				acquiredDarkElixir.SetActive(Game.instance.battleController.totalDarkElixir > 0f);
			}
			if (OnlineBattleController.instance != null) {
				// Any star counts as a win and shows "+" with the win trophies; otherwise "-" is
				// followed by the absolute loss, so a lose value of -12 or 12 both read "-12".
				// Trophies appear only in online battles.
				if (OnlineBattleController.instance.starRating > 0) {
					acquiredTrophiesLabel.text = "+" + OnlineBattleController.instance.battleTrophiesWin;
				} else {
					acquiredTrophiesLabel.text = "-" + Mathf.Abs(OnlineBattleController.instance.battleTrophiesLose);
				}
				acquiredTrophies.SetActive(true);
			} else {
				acquiredTrophies.SetActive(false);
			}

			// Lays the acquired grid out immediately, after its dark elixir and trophy entries
			// were shown or hidden above.
			acquiredGrid.repositionNow = true;
			acquiredGrid.Reposition();

			// The division bonus area needs an online battle, positive bonus gold and at least one
			// star.
			divisionBonusArea.SetActive(OnlineBattleController.instance != null && Game.instance.divisionBonusGold > 0 && OnlineBattleController.instance.starRating > 0);

			// Points earned are the current total minus the total at battle start, e.g. a start of
			// 120 and a current total of 150 show "+30" and a total of "150".
			if (RankingEventBattleController.instance != null) {
				rankingEventPointsArea.SetActive(true);
				go_RankingEventDetails.SetActive(true);
				thisBattlePoints.text = "+" + (RankingEventBattleController.instance.rankingPoint - RankingEventBattleController.instance.startRankingPoint).ToString();
				totalPoints.text = RankingEventBattleController.instance.rankingPoint.ToString();
				go_RankDisplay.SetActive(true);
			} else {
				rankingEventPointsArea.SetActive(false);
				go_RankingEventDetails.SetActive(false);
			}
			// Rescue events reuse the ranking points area but hide the rank display. This runs
			// after the ranking branch, so when neither controller exists, that branch has already
			// hidden the area.
			if (RescueEventBattleController.instance != null) {
				rankingEventPointsArea.SetActive(true);
				go_RankingEventDetails.SetActive(true);
				thisBattlePoints.text = "+" + (RescueEventBattleController.instance.rescuePoints - RescueEventBattleController.instance.startRescuePoints).ToString();
				totalPoints.text = RescueEventBattleController.instance.rescuePoints.ToString();
				go_RankDisplay.SetActive(false);
			}
		}
	}

	public void UpdateLeagueInfo ()
	{
		// The icon is re-enabled on each call and hidden again only for an unrecognised league
		// name.
		leagueIcon.gameObject.SetActive(true);

		switch (Game.instance.playerLeagueName) {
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
			leagueIcon.gameObject.SetActive(false);
			break;
		}

		// Bonus amounts are written whatever the league and whether or not the bonus area is
		// visible.
		goldLabel.text = Game.instance.divisionBonusGold.ToString();
		elixirLabel.text = Game.instance.divisionBonusElixir.ToString();
		darkElixirLabel.text = Game.instance.divisionBonusDarkElixir.ToString();
	}

	/// <summary>
	/// Lazy sequence of the resources available at battle start, with one entry per resource whose
	/// snapshot is positive; the gold entry leaves type unset.
	/// </summary>
	private IEnumerable<Resource.Data> possibleResources {
		get {
			var battleController = Game.instance.battleController;
			
			if (possibleGold > 0) {
				yield return new Resource.Data {
					amount = possibleGold
				};
			}
			if (possibleElixir > 0) {
				yield return new Resource.Data {
					type = ResourceType.Elixir,
					amount = possibleElixir
				};
			}
			if (possibleDarkElixir > 0) {
				yield return new Resource.Data {
					type = ResourceType.DarkElixir,
					amount = possibleDarkElixir
				};
			}
		}
	}

	/// <summary>
	/// Uses the same snapshot checks as possibleResources, so both sequences list the same resource
	/// kinds in the same order. The amounts here are the battle controller's current totals, read
	/// at enumeration time. With no battle controller the sequence is empty.
	/// </summary>
	private IEnumerable<Resource.Data> acquiredResources {
		get {
			var battleController = Game.instance.battleController;

			if (battleController != null) {
				if (possibleGold > 0) {
					yield return new Resource.Data {
						amount = battleController.totalGold
					};
				}
				if (possibleElixir > 0) {
					yield return new Resource.Data {
						type = ResourceType.Elixir,
						amount = battleController.totalElixir
					};
				}
				if (possibleDarkElixir > 0) {
					yield return new Resource.Data {
						type = ResourceType.DarkElixir,
						amount = battleController.totalDarkElixir
					};
				}
			}
		}
	}

	public void Request ()
	{
		Debug.LogWarning("Request feature not yet available.");
	}

	public void Replay ()
	{
		Debug.LogWarning("Replay feature not yet available.");
	}

	public void Share ()
	{
		Debug.LogWarning("Share feature not yet available.");
	}

	public void Home ()
	{
		isGoHome = true;

		if (HomeAction != null) {
			HomeAction();
		}
	}

	// Battle customization

	[SerializeField]
	GameObject[] questGameObjects;
	[SerializeField]
	GameObject[] onlineGameObjects;
	[SerializeField]
	GameObject[] raidGameObjects;
	[SerializeField]
	GameObject[] replayGameObjects;
	
	/// <summary>
	/// Unlisted modes change nothing; these methods only switch objects on, never off.
	/// </summary>
	void Customize (BattleMode mode)
	{
		switch (mode) {
		case BattleMode.Quest:
			CustomizeQuest();
			break;
		case BattleMode.Online:
			CustomizeOnline();
			break;
		case BattleMode.Raid:
			CustomizeRaid();
			break;
		case BattleMode.Replay:
			CustomizeReplay();
			break;
		}
	}
	
	void CustomizeQuest ()
	{
		foreach (var go in questGameObjects) {
			go.SetActive(true);
		}
	}
	
	void CustomizeOnline ()
	{
		if (onlineGameObjects != null) {
			foreach (var go in onlineGameObjects) {
				if (go != null) {
					go.SetActive(true);
				}
			}
		}

		// Online and replay results shift the acquired resource grid itself, while raid shifts the
		// grid's parent.
		OffsetResourceGrids();
	}

	void CustomizeRaid ()
	{
		foreach (var go in raidGameObjects) {
			go.SetActive(true);
		}

		ResizeResourceAreas();
	}

	void CustomizeReplay ()
	{
		foreach (var go in replayGameObjects) {
			go.SetActive(true);
		}

		OffsetResourceGrids();
	}

	/// <summary>
	/// Subtracts from the widget's current top anchor offset rather than setting it, so each call
	/// moves the grid a further 48 units.
	/// </summary>
	void OffsetResourceGrids ()
	{
		var offset = 48;

		if (acquiredResourceGrid != null) {
			var widget = acquiredResourceGrid.As<UIWidget>();
			if (widget) {
				widget.topAnchor.absolute -= offset;
			}
		}
	}

	/// <summary>
	/// Makes the same relative adjustment, by 44, to the widget on the grid's parent transform.
	/// </summary>
	void ResizeResourceAreas ()
	{
		var resize = 44;
		
		if (acquiredResourceGrid != null) {
			var parent = acquiredResourceGrid.transform.parent;
			var widget = parent.As<UIWidget>();
			if (widget) {
				widget.topAnchor.absolute -= resize;
			}
		}
	}
}
