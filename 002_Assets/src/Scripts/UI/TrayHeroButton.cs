/*
 * Drives one hero's button in the battle tray. Assigning hero fills in the icon and level. The
 * AttackUnitPlacement spawn event then links the button to the matching spawned Hero, and that
 * hero's health events update the health fill, the shade and the skill prompt. Clicking fires the
 * hero's skill once per spawn and records the use for editor replays and online battles. While a
 * hero is linked, passive and event ability icons refresh every half second.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class TrayHeroButton : MonoBehaviour {
	[SerializeField]
	private UI2DSprite icon;
	[SerializeField]
	private UISprite healthFill;
	[SerializeField]
	private UILabel skillLabel;
	[SerializeField]
	private UISprite waitingLabel;
	[SerializeField]
	private UILabel levelLabel;
	[SerializeField]
	private UISprite shade;
	[SerializeField]
	private UIGrid passiveGrid;
	[SerializeField]
	private UISprite passive1;
	[SerializeField]
	private UISprite passive2;

	[SerializeField]
	private UISprite pskillAttack;
	[SerializeField]
	private UISprite pskillSkill;
	[SerializeField]
	private UISprite pskillHp;
	[SerializeField]
	private UISprite pskillMove;
	[SerializeField]
	private UISprite pskillGold;
	[SerializeField]
	private UISprite pskillElixir;
	[SerializeField]
	private UISprite pskillBonusRankingPoint;

	/// <summary>
	/// spawned, usedSkill and dead track one spawn. HandleOnHeroSpawn and Reset clear them, and
	/// OnClick and HandleOnDeath set them.
	/// </summary>
	private bool spawned = false;
	private bool usedSkill = false;
	private bool dead = false;
	/// <summary>
	/// Stays null until the spawn event matches this button's hero. Every health display and skill
	/// use depends on it.
	/// </summary>
	private Hero spawnedHero = null;
	private GameObject heroObject;

	private HeroInstance _hero;
	/// <summary>
	/// Seconds left before the next passive icon refresh in Update.
	/// </summary>
	private float time = 0.5f;

	public HeroInstance hero {
		get {
			return _hero;
		}
		// The setter redraws the button at once, so assigning a hero is all that is needed to show
		// it.
		set {
			_hero = value;
			SetHeroDisplay();
		}
	}

	public bool CanSpawn {
		get {
			return !spawned;
		}
	}

	/// <summary>
	/// Needs _hero to be assigned, because it is healed without a null check. spawnedHero is kept,
	/// so the view still reads that hero's health.
	/// </summary>
	public void Reset() {
		spawned = false;
		usedSkill = false;
		dead = false;
		_hero.FullHeal();
		healthFill.fillAmount = 1.0f;
		SetHeroDisplay();
	}

	/// <summary>
	/// Subscribes to hero spawns. Without an AttackUnitPlacement in the scene, no hero is ever
	/// linked and the button stays in its waiting state.
	/// </summary>
	void Start() {
		spawned = false;
		usedSkill = false;
		dead = false;
		var attackPlacement = GameObject.FindObjectOfType<AttackUnitPlacement>();
		if (attackPlacement != null) {
			attackPlacement.OnHeroSpawn += HandleOnHeroSpawn;
		}
		else {
			Debug.LogError("No AttackUnitPlacement Object Found! Cannot track hero spawns.");
		}
		UpdatePassiveIcons();
	}

	/// <summary>
	/// Hides the stat and passive icons, then shows only the passives that exist and are active on
	/// the spawned hero. The ranking point icon is not hidden first. It is shown for a PointBonus
	/// ranking ability or for any rescue event ability, and hidden only when neither event
	/// controller exists.
	/// </summary>
	private void UpdatePassiveIcons() {
		// すべて非表示にする
		pskillAttack.gameObject.SetActive(false);
		pskillSkill.gameObject.SetActive(false);
		pskillHp.gameObject.SetActive(false);
		pskillMove.gameObject.SetActive(false);
		pskillGold.gameObject.SetActive(false);
		pskillElixir.gameObject.SetActive(false);
		passive1.gameObject.SetActive(false);
		passive2.gameObject.SetActive(false);
		if (spawnedHero != null) {
			// パッシブスキルを表示
			if (spawnedHero.passive1 != null && spawnedHero.passive1.isActive) {
				passive1.gameObject.SetActive(true);
				passive1.spriteName = spawnedHero.passive1.icon;
			}
			if (spawnedHero.passive2 != null && spawnedHero.passive2.isActive) {
				passive2.gameObject.SetActive(true);
				passive2.spriteName = spawnedHero.passive2.icon;
			}
		}
		// 特殊スキル（ランキングイベント用）を表示
		if (RankingEventBattleController.instance != null) {
			// Reads the "ability" key of the ranking event's JSON ability, which must be present
			// when specialAbility is set.
			if (RankingEventBattleController.instance.specialAbility != null && RankingEventBattleController.instance.specialAbility["ability"].Value == "PointBonus") {
				pskillBonusRankingPoint.gameObject.SetActive(true);
			}
		}
		else {
			pskillBonusRankingPoint.gameObject.SetActive(false);
		}
		// イベントスキル（救出イベント用）を表示
		if (RescueEventBattleController.instance != null) {
			if (RescueEventBattleController.instance.specialAbility != null) {
				pskillBonusRankingPoint.gameObject.SetActive(true);
			}
		}
		else if (RankingEventBattleController.instance == null) {
			pskillBonusRankingPoint.gameObject.SetActive(false);
		}
		// 即座に再配置
		passiveGrid.repositionNow = true;
	}

	/// <summary>
	/// Runs only after a spawn. It counts time down and refreshes the passives every 0.5 seconds,
	/// about every 30 frames at 60 fps.
	/// </summary>
	void Update() {
		if (spawnedHero != null) {
			time -= Time.deltaTime;
			if (time <= 0.0f) {
				time = 0.5f;
				UpdatePassiveIcons();
			}
		}
	}

	void SetHeroDisplay() {
		if (_hero == null) {
			return;
		}
		icon.sprite2D = hero.definition.LoadIconSprite();
		levelLabel.text = "Lv. " + hero.level.ToString();
		UpdateHeroView();
	}

	/// <summary>
	/// Hides all status markers, then shows one from the state. With no spawned hero it shows
	/// waiting. At zero health it shows the shade. Before the skill is used it shows the skill
	/// label, except for heroes of rank "N".
	/// </summary>
	void UpdateHeroView() {
		waitingLabel.gameObject.SetActive(false);
		skillLabel.gameObject.SetActive(false);
		shade.gameObject.SetActive(false);

		if (spawnedHero == null) {
			waitingLabel.gameObject.SetActive(true);
			return;
		}
		
		var heroPercent = spawnedHero.character.health.percent;

		healthFill.fillAmount = heroPercent;
		
		if (heroPercent <= 0.0f) {
			shade.gameObject.SetActive(true);
		}
		else {
			if (!spawned) {
				waitingLabel.gameObject.SetActive(true);
			}
			else {
				if (!usedSkill) {
					if (hero.definition.rankId=="N") {
						skillLabel.gameObject.SetActive(false);
					}
					else {
						skillLabel.gameObject.SetActive(true);
					}
				}
			}
		}
		UpdatePassiveIcons();
	}

	private void HandleOnHeroSpawn(Hero spawnedHero, Vector3 pt) {
		// Both the character id and the unique id must match, so two copies of the same character
		// are told apart.
		if (hero.characterId == spawnedHero.hero.characterId && hero.uniqueId == spawnedHero.hero.uniqueId) {
			Debug.Log("Hero Spawned: " + hero.characterId);

			this.spawnedHero = spawnedHero;
			spawnedHero.character.health.OnDamaged += HandleOnDamaged;
			spawnedHero.character.health.OnHealed += HandleOnHealed;
			spawnedHero.character.health.OnDeath += HandleOnDeath;
			heroObject = spawnedHero.gameObject;
			spawned = true;
			dead = false;
			usedSkill = false;
			UpdateHeroView();
			// Runs after UpdateHeroView, so a newly spawned hero always starts with a full bar
			// whatever percent the view just drew.
			healthFill.fillAmount = 1.0f;
		}
	}

	void HandleOnHealed (Health health, float damage)
	{
		UpdateHeroView();
	}

	void HandleOnDamaged (Health health, float damage)
	{
		UpdateHeroView();
	}

	/// <summary>
	/// Marks the hero dead so OnClick can no longer fire its skill.
	/// </summary>
	void HandleOnDeath (Health health)
	{
		dead = true;
		UpdateHeroView();
	}

	/// <summary>
	/// Works only once per spawn, for a live hero. The skill use is logged to
	/// SingleplayerController in editor mode and queued as a JSON event with the battle time when
	/// an online battle runs.
	/// </summary>
	void OnClick() {
		if ((spawnedHero != null) && !usedSkill && !dead) {
			spawnedHero.ActivateSkill();
			usedSkill = true;

			if (Game.editorMode) {
				// スキルの発動履歴を記録
				SingleplayerController.instance.RecordHeroUseSkillEvent(spawnedHero.hero.uniqueId);
			}
			
			if (OnlineBattleController.instance != null) {
				var evt = new JSONClass();
				evt.Add("eventType", "heroUseSkill");
				evt.Add("uniqueId", new JSONData(spawnedHero.hero.uniqueId));
				evt.Add("time", new JSONData(OnlineBattleController.instance.battleDuration));
				OnlineBattleController.instance.clumpedEvents.Add(evt);
			}
			
			UpdateHeroView();
		}
	}
}
