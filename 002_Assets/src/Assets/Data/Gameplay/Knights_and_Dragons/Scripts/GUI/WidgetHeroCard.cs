/*
 * Displays one hero as a clickable card. Assigning hero redraws the whole card through
 * UpdateHeroView: portrait, type icon, party and leader ribbons, rank stars, sell price, skill and
 * ability details and experience. With no hero the card is drawn shaded instead. Each frame,
 * Update shows a revive countdown bar while the hero's timeTillRevive is above zero. A click
 * either highlights this card alone among its siblings or, in the hero panel's Sell mode, toggles
 * its highlight and sell marker, and then raises OnSelected. The statusPages are a separate set of
 * child objects, and only the one at pageIndex is active.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using GameSparks;
using GameSparks.Core;

public class WidgetHeroCard : MonoBehaviour {

	public delegate void HeroCardSelected(WidgetHeroCard card);

	/// <summary>
	/// Raised after every click, once the highlight and sell flags have been updated, so listeners
	/// see the card's new state.
	/// </summary>
	public event HeroCardSelected OnSelected;

	private bool _isHighlighted;
	private bool _isSelling;
	private bool _selectable = true;

	private HeroInstance _heroInstance;

	[SerializeField] private UILabel sellHeroLabel;
	[SerializeField] private GameObject sellHeroInfo;
	[SerializeField] private GameObject partyRibbon;
	[SerializeField] private GameObject leaderRibbon;
	[SerializeField] private GameObject[] stars;
	[SerializeField] private UISprite characterTypeIcon;
	[SerializeField] private GameObject highLight;
	[SerializeField] private UI2DSprite characterPortrait;
	[SerializeField] private HeroMiniStatusWidget statusWidget;
	public UILabel shadeLabel;
	[SerializeField] private UISprite shade;

	[SerializeField] private UISprite eventSpecial;
	[SerializeField] private GameObject timeReviveBar;
	[SerializeField] private UISprite timeReviveBarFill;
	[SerializeField] private UILabel timeReviveBarLabel;

	[SerializeField] private WidgetHeroExp heroExpWidget;
	[SerializeField] private SkillDetailWidget skillDetail;
	[SerializeField] private AbilityDetailWidget abilityDetail1;
	[SerializeField] private AbilityDetailWidget abilityDetail2;

	public bool isHighLighted {
		get {
			return _isHighlighted;
		}
		set {
			_isHighlighted = value;
			if(highLight != null) {
				highLight.gameObject.SetActive(_isHighlighted);
			}
		}
	}

	public bool isSelling {
		get {
			return _isSelling;
		}
		set {
			_isSelling = value;
			if (sellHeroInfo != null) {
				sellHeroInfo.gameObject.SetActive (_isSelling);
			}
		}
	}

	/// <summary>
	/// Setting false disables the collider so clicks stop reaching the card, and shows the shade
	/// overlay. shade has no null check, so every card needs it assigned.
	/// </summary>
	public bool selectable {
		get {
			return _selectable;
		}
		set {
			_selectable = value;
			if (collider != null) {
				collider.enabled = _selectable;
			}
			shade.gameObject.SetActive(!_selectable);
		}
	}

	public HeroInstance hero {
		get {
			return _heroInstance;
		}
		// Any assignment, null included, redraws the full card at once.
		set {
			_heroInstance = value;
			UpdateHeroView();
		}
	}

	// Use this for initialization
	void Start () {
	
		if(highLight != null) {
			highLight.gameObject.SetActive(_isHighlighted);
		}

		// A card already given a hero was drawn by the hero setter. A card never given one is
		// drawn here in its empty, shaded state.
		if(_heroInstance == null) {
			UpdateHeroView();
		}

		timeReviveBar.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {

		if(hero != null) {
			// The fill is remaining time over the full revive time for the hero's level: 90 of 300
			// seconds gives 0.3. The label splits the remaining seconds into minutes and seconds,
			// so 125 shows 2M 5S.
			if(hero.timeTillRevive > 0) {
				shadeLabel.text = "キノ娘回復まで";

				timeReviveBar.SetActive(true);
				timeReviveBarFill.fillAmount = (float)(hero.timeTillRevive / hero.definition.GetReviveTime(hero.level));

				timeReviveBarLabel.text = Mathf.Floor((float)(hero.timeTillRevive / 60.0)).ToString("0") + "M "+ (hero.timeTillRevive % 60).ToString("0") +"S";
			} else {
				timeReviveBar.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Steps forward and wraps to 0 past the last page, so with three pages the order is 0, 1, 2,
	/// 0.
	/// </summary>
	public									void			NextStatusPage()
	{
		++pageIndex;

		if(pageIndex >= statusPages.Length)
		{
			pageIndex = 0;
		}

		ShowCurrentStatusPage();
	}

	public									int				GetPage()
	{
		return pageIndex;
	}

	/// <summary>
	/// A page at or above statusPages.Length falls back to 0 before the pages are redrawn.
	/// </summary>
	public									void			SetStatusPage(int page)
	{
		pageIndex = page;

		if(pageIndex >= statusPages.Length)
		{
			pageIndex = 0;
		}

		ShowCurrentStatusPage();
	}

	/// <summary>
	/// Activates only the page whose index equals pageIndex and deactivates the rest, skipping null
	/// slots.
	/// </summary>
	private									void			ShowCurrentStatusPage()
	{
		for(int i = 0; i < statusPages.Length; ++i)
		{
			if(statusPages[i] != null)
			{
				statusPages[i].SetActive(i == pageIndex);
			}
		}
	}

	[SerializeField] private 				GameObject[]	statusPages;
	private									int				pageIndex;

	/// <summary>
	/// Requires hero to be set. Shades the card with the already-in-party text when this hero has
	/// altarId 0 and some altar hero shares its characterId. It can only turn selectable off, never
	/// back on.
	/// </summary>
	public 									void			CheckSameIdStringHero()
	{
		List<HeroInstance> Altars = Game.instance.GetAltarHeroes ();
		foreach(HeroInstance AltarInstance in Altars)
		{
			if( AltarInstance.characterId == hero.characterId && hero.altarId == 0)
			{
				selectable = false;
				shadeLabel.text = Language.Get("heroAlreadyInParty", "UIStrings");
			}
		}
	}

	private void UpdateHeroView()
	{
		ShowCurrentStatusPage();

		if(statusWidget != null) {
			statusWidget.heroInstance = hero;
		}

		//by default.
		eventSpecial.gameObject.SetActive (false);

		// With no hero the card shows the None shade and returns early. Ribbons, stars, skill
		// details and sell price from an earlier hero stay as they were.
		if (hero == null) {
			characterPortrait.gameObject.SetActive(false);
			selectable = false;
			shadeLabel.text = Language.Get("None", "UIStrings");
			characterTypeIcon.gameObject.SetActive(false);

			return;
		} else {
			//event display
			for(int i=0; i < Game.instance.activeEvents.Count; i++) {
				JSONNode evt = Game.instance.activeEvents[i];
				JSONArray specialChars = evt["specialCharacters"].AsArray;
				if(specialChars != null) {
					for(int j=0; j < specialChars.Count; j++) {
						JSONNode specialCharacter = specialChars[j];
						if(specialCharacter["characterId"].Value.Equals(hero.characterId)) {
							eventSpecial.gameObject.SetActive (true);
						}
					} // for each evt characterId
				}
			}
		}

		selectable = true;

		characterPortrait.gameObject.SetActive(true);

		Sprite p = null;
		// A failed sprite load is swallowed, and the portrait keeps whatever sprite it already
		// had.
		try {
			p = hero.definition.LoadTabSprite();
		} catch {
			p = null;
		}

		if(p != null) {
			characterPortrait.sprite2D = p;
		}

		characterTypeIcon.gameObject.SetActive (true);

		// Types not listed here keep the previous icon name.
		switch (hero.definition.type) {
		case CharacterType.Melee_Kinsetsu:
			characterTypeIcon.spriteName = "mark_battletype_001_40";
			break;
		case CharacterType.Range_Yumi:
			characterTypeIcon.spriteName = "mark_battletype_002_40";
			break;
		case CharacterType.Tank_Tate:
			characterTypeIcon.spriteName = "mark_battletype_003_40";
			break;
		case CharacterType.Magic_Mahou:
			characterTypeIcon.spriteName = "mark_battletype_004_40";
			break;
		case CharacterType.AirMagic_KuchuMahou:
			characterTypeIcon.spriteName = "mark_battletype_005_40";
			break;
		case CharacterType.Healer_Kaifuku:
			characterTypeIcon.spriteName = "mark_battletype_006_40";
			break;
		}

		if (hero.altarId != 0) {
			partyRibbon.gameObject.SetActive (true);
		} else {
			partyRibbon.gameObject.SetActive (false);
		}

		if (hero.leaderType == LeaderType.Secretary) {
			leaderRibbon.gameObject.SetActive (true);
		} else {
			leaderRibbon.gameObject.SetActive (false);
		}

		OBREZA.SkillDefinition _skillDef = OBREZA.SkillDatabase.instance.GetSkill(hero.definition.skillId);
		skillDetail.skillDef = _skillDef;


		OBREZA.SkillDefinition _abilityDef1 = OBREZA.SkillDatabase.instance.GetSkill(hero.definition.abilityId1);
		abilityDetail1.abilityDef = _abilityDef1;
				
		OBREZA.SkillDefinition _abilityDef2 = OBREZA.SkillDatabase.instance.GetSkill(hero.definition.abilityId2);
		abilityDetail2.abilityDef = _abilityDef2;


		// Rank sets the star count: N 1, R 3, SR 5, SSR 7, and any other rank 0. Stars past the
		// count are hidden, so an R card with seven star objects shows the first three.
		int count = 0;
		switch(hero.definition.rankId)
		{
		case "N":
			count = 1;
			break;
		case "R":
			count = 3;
			break;
		case "SR":
			count = 5;
			break;
		case "SSR":
			count = 7;
			break;
		}
		for (int i = 0; i < stars.Length; i++) {
			if(i < count) {
				stars[i].SetActive(true);
			} else {
				stars[i].SetActive(false);
			}
		}
		// The stars' parent is expected to carry a UIGrid, which is told to reposition so the
		// visible stars close up.
		if(stars.Length > 0 && stars[0] != null && stars[0].transform.parent != null) {
			UIGrid g = stars[0].transform.parent.GetComponent<UIGrid>();
			g.repositionNow = true;
		}

		// Sell price text by rank: N 1, R 30, SR 100, SSR 200. Other ranks keep the previous text.
		switch (hero.definition.rankId) {
		case "N":
			sellHeroLabel.text = "1";
			break;
		case "R":
			sellHeroLabel.text = "30";
			break;
		case "SR":
			sellHeroLabel.text = "100";
			break;
		case "SSR":
			sellHeroLabel.text = "200";
			break;
		}

		if(heroExpWidget != null) {
			heroExpWidget.UpdateDisplay(hero);
		}


		// Outside Sell mode the sell info object is hidden, but the stored isSelling flag is left
		// unchanged.
		if ( GuiController.instance.heroPanel.mode != HeroPanel.HeroPanelMode.Sell)
			if (sellHeroInfo)
				sellHeroInfo.SetActive (false);

	}

	/// <summary>
	/// Outside Sell mode, clears the highlight on every card under the same parent, then highlights
	/// only this one with the sell flag off. In Sell mode several cards can be marked, and each
	/// click toggles this card's highlight and sell flag together.
	/// </summary>
	void OnClick() {

		WidgetHeroCard[] cards = transform.parent.GetComponentsInChildren<WidgetHeroCard>();
		if (GuiController.instance.heroPanel.mode != HeroPanel.HeroPanelMode.Sell) {
			foreach (WidgetHeroCard card in cards) {
				card.isHighLighted = false;
			}
			isHighLighted = true;
			isSelling = false;
		} else {
			if (isHighLighted) {
				isHighLighted = false;
				isSelling = false;
			} else {
				isHighLighted=true;
				isSelling = true;
			}
		}

		if(OnSelected != null) {
			OnSelected(this);
		}

	}

	public TweenAlpha appearTween;

}
