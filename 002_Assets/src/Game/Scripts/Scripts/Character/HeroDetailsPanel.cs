/*
 * Shows the fixed profile of one character looked up by id string: portrait, name, texts, HP and
 * attack at level 1 and at maximum level, skill and ability descriptions, and credits. SetInfo
 * must run before the panel hides, because PanelDidHide releases the loaded sprites through the
 * stored definition.
 */
using UnityEngine;
using OBREZA;

public class HeroDetailsPanel : PanelController
{
    public UI2DSprite heroImage;
    public UILabel       name;
    public UILabel       characterDescription;
    public UILabel characterCategory;
    public StatusBarWidget hpStatusBar;
    public StatusBarWidget attackStatusBar;
    public StatusBarWidget specialDamageBar;
    public StatusBarWidget reviveTimeBar;
    public HeroStatusWidget heroStatus;
    public HeroMiniStatusWidget miniHeroStatus;

    public UILabel skillDescription;
    public UILabel ability1Description;
    public UILabel ability2Description;
    public GameObject ability2Enable;
    public GameObject ability2Disable;
    public UILabel illustratorName;
    public UILabel voiceActorName;

    [SerializeField]
    private UIScrollView scrollView;

    private CharacterDefinition heroDefinition;

	void Start () 
    {    
	}
    
    protected override void PanelWillShow()
    {
        base.PanelWillShow();

        scrollView.ResetPosition();
    }

    protected override void PanelDidHide()
    {
        base.PanelDidHide();

        heroImage.sprite2D = null;
        // The portrait reference is dropped and the definition's sprites are released each time
        // the panel hides; the next SetInfo loads them again.
        heroDefinition.ClearSprites();
    }

    public void SetInfo(string idString)
    {
        heroDefinition = CharacterDatabase.instance.GetCharacter(idString);

        var heroImageButton = heroImage.GetComponent<UIButton>();

        heroImageButton.normalSprite2D = heroDefinition.LoadMainSprite();
        name.text = heroDefinition.name;
        characterDescription.text = Language.Get(heroDefinition.idString, "KinomusuLoadText");
		characterCategory.text = Language.Get(heroDefinition.idString, "KinomusuCategory");

        heroStatus.UpdateWithHeroDef(heroDefinition);

        // A level-1 instance built only from the id feeds the mini status widget, which takes an
        // instance rather than a definition.
        HeroInstance dummyInstance = new HeroInstance();
        dummyInstance.characterId = idString;
        dummyInstance.level = 1;
        miniHeroStatus.heroInstance = dummyInstance;

        var minLevel = 1;
        var maxLevel = heroDefinition.maxMaxLevel;

        // Each bar gets the stat at level 1 and at maxMaxLevel as its range.
        hpStatusBar.SetValue(heroDefinition.HpForLevel(minLevel), heroDefinition.HpForLevel(maxLevel));
        attackStatusBar.SetValue(heroDefinition.AttackPowerForLevel(minLevel), heroDefinition.AttackPowerForLevel(maxLevel));

        var skill = OBREZA.SkillDatabase.instance.GetSkill(heroDefinition.skillId);
        if (skill != null)
        {
            skillDescription.text = skill.description;
        }
        else
        {
            skillDescription.text = Language.Get("None", "UIStrings");
        }

        var ability = OBREZA.SkillDatabase.instance.GetSkill(heroDefinition.abilityId1);
        if (ability != null)
        {
            ability1Description.text = ability.description;
        }
        else
        {
            ability1Description.text = Language.Get("None", "UIStrings");
        }
        // An empty abilityId2 shows the disabled state and the "None" text; otherwise the second
        // ability is looked up and its description shown.
        if (heroDefinition.abilityId2 == string.Empty)
        {
            ability2Disable.SetActive(true);
            ability2Enable.SetActive(false);
            ability2Description.text = Language.Get("None", "UIStrings");
        }
        else
        {
            ability2Disable.SetActive(false);
            ability2Enable.SetActive(true);
            var ability2 = OBREZA.SkillDatabase.instance.GetSkill(heroDefinition.abilityId2);
            ability2Description.text = ability2.description;
        }

        illustratorName.text = Language.Get(idString, "KinomusuIllust");
        voiceActorName.text = Language.Get(idString, "KinomusuVoice");
       
    }

    /// <summary>
    /// Pops this panel and stops any voice started by PlayVoice.
    /// </summary>
    public void Back()
    {
        GuiController.instance.PopPanel();
        heroDefinition.StopVoice();
    }

    public void PlayVoice()
    {
        if(heroDefinition != null)
        {
            heroDefinition.PlayVoice(17);
        }

    }
}
