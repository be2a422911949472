/*
 * Drives the hero strengthen (level-up) and synthesis screen for the hero chosen elsewhere and
 * placed in levelUpHero, baseHero or synthHero. ShowLevelUpHero and ShowSynthesisHero switch the
 * shared hero panel's mode and fill the labels, sprite, status widget and buttons. ConfirmOnClick
 * then reads that mode to decide which action to take. A level-up may spend dark elixir, sometimes
 * after buying it with gems. It updates the matching entry in Game.instance.heroes and reports the
 * change through GameSparks event requests. Synthesis consumes synthHero into baseHero.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;

public class HeroSynthPanel : AnimatedPanel {
    [SerializeField] UILabel characterName;
    [SerializeField] UI2DSprite characterImage;
    [SerializeField] StatusDoubleSlider hpSlider;
    [SerializeField] StatusDoubleSlider attackSlider;

    [SerializeField] UILabel reviveTimeLabel;
    [SerializeField] StatusDoubleSlider reviveTimeSlider;

    [SerializeField] GameObject stats;

    [SerializeField] GameObject skill;
    [SerializeField] GameObject ability;
    
    [SerializeField] UIButton btn_Confirm;
    [SerializeField] GameObject btn_ConfirmDisable;

    [SerializeField] UILabel requiredTownHallLvLabel;

    [SerializeField] UILabel btn_ConfirmLabel;
    [SerializeField] UILabel btn_ShinkaLabel;

    [SerializeField] CostView levelUpCost;
    [SerializeField] GameObject levelUpCostView;

    [SerializeField] HeroStatusWidget heroStatus;
    
    /// <summary>
    /// Hero shown in Strengthen mode; after a level-up it is replaced by the matching entry from
    /// Game.instance.heroes.
    /// </summary>
    HeroInstance _levelUpHero;
    public HeroInstance levelUpHero {
        get {
            return _levelUpHero;
        }
        set {
            _levelUpHero = value;
        }
    }

    /// <summary>
    /// Hero that receives the synthesis in Synthesis mode; ConfirmOnClick checks it against the
    /// hero on the altar under the grid cursor.
    /// </summary>
    HeroInstance _hero;
    public HeroInstance baseHero {
        get {
            return _hero;
        }
        set {
            _hero = value;
        }
    }

    /// <summary>
    /// Hero consumed by synthesis; it is removed from the hero list and cleared once synthesis
    /// succeeds.
    /// </summary>
    HeroInstance _synthHero;
    public HeroInstance synthHero {
        get {
            return _synthHero;
        }
        set {
            _synthHero = value;
        }
    }

    protected override void PanelWillShow() {

    }

    public void Cancel() {
        GuiController.instance.PopPanel();
    }

    /// <summary>
    /// Must be called after levelUpHero is set, and again after any change to its level or
    /// experience, because every label and button state is derived from it here.
    /// </summary>
    public void ShowLevelUpHero() {

        GuiController.instance.heroPanel.SetMode(HeroPanel.HeroPanelMode.Strengthen);
        
        characterName.text = levelUpHero.characterId;

        var def = levelUpHero.definition;
        characterImage.sprite2D = def.LoadMainSprite();


        heroStatus.UpdateWithHeroDef(def, levelUpHero.level, levelUpHero.synthCount, levelUpHero, 
                                     HeroPanel.HeroPanelMode.Strengthen);

        // The level cap comes from the town hall level, with town hall level 1 reading index 0.
        // For example, at town hall level 3 the cap is townHallLevelLimits[2], and a hero at or
        // above it gets the locked view asking for level 4. The early return leaves the cost view
        // and confirm label as they were.
        if (levelUpHero.level >= CharacterDatabase.instance.townHallLevelLimits[OBREZA.TownHall.level - 1]) {
            ShowRequireTownHallLv(OBREZA.TownHall.level + 1);
            return;
        }
        else
        {
            btn_ConfirmDisable.SetActive(false);
            btn_ShinkaLabel.gameObject.SetActive(false);   
        }

        // Experience still missing for the next level, paid in dark elixir. For example, 100
        // needed with 40 held gives a cost of 60; at 0 or below, the plain confirm label replaces
        // the cost.
        int expRemain = levelUpHero.expForLevelUp - levelUpHero.experience;

        if (expRemain > 0) {
            levelUpCost.SetCost(ResourceType.DarkElixir, expRemain);
            levelUpCostView.SetActive(true);
            btn_ConfirmLabel.gameObject.SetActive(false);
        }
        else {
            levelUpCostView.SetActive(false);
            btn_ConfirmLabel.gameObject.SetActive(true);
        }

        // The confirm button is hidden once the hero reaches maxLevel, even when the town hall cap
        // would still allow more.
        btn_Confirm.gameObject.SetActive(!(levelUpHero.level >= levelUpHero.maxLevel));
    }

    /// <summary>
    /// Shows the disabled-confirm overlay with a label built from the given level.
    /// </summary>
    void ShowRequireTownHallLv(int level) {
        btn_ConfirmDisable.SetActive(true);
        requiredTownHallLvLabel.gameObject.SetActive(true);

        requiredTownHallLvLabel.text = "キノコハウス\nレベル" + level + "で強化可能";
    }

    public void ShowSynthesisHero() {

        // The confirm button is hidden when the synth count equals GameConfig.MaxSynth.
        btn_Confirm.gameObject.SetActive(!(baseHero.synthCount == GameConfig.MaxSynth));

        GuiController.instance.heroPanel.SetMode(HeroPanel.HeroPanelMode.Synthesis);

        characterName.text = this.baseHero.characterId;

        var def = baseHero.definition;
        characterImage.sprite2D = def.LoadMainSprite();

        btn_ShinkaLabel.gameObject.SetActive(true);
        btn_ConfirmLabel.gameObject.SetActive(false);
        levelUpCostView.SetActive(false);

        heroStatus.UpdateWithHeroDef(def, baseHero.level, baseHero.synthCount,
            baseHero, HeroPanel.HeroPanelMode.Synthesis);
    }

    /// <summary>
    /// Finds the hero by uniqueId rather than by reference, so the list entry is the one that gets
    /// modified. If nothing matches, nothing changes locally, but both requests below still go out
    /// for the current levelUpHero.
    /// </summary>
    void LevelUpHero(HeroInstance hero, int darkElixirConsumed = 0) {
        for (int i = 0; i < Game.instance.heroes.Count; ++i) {
            if (hero.uniqueId == Game.instance.heroes[i].uniqueId) {
                Game.instance.heroes[i].level++;

                // set the current exp to 0
                Game.instance.heroes[i].experience = 0;

                // Points levelUpHero at the list entry so that ShowLevelUpHero renders the new
                // level.
                levelUpHero = Game.instance.heroes[i];

                levelUpHero.definition.PlayVoice(15);

                ShowLevelUpHero();

                break;
            }
        }

        // Only levels 5, 20 and 50 add a shortCode. The achievement event is sent after every
        // level-up, with an empty payload at other levels.
        var requestLvAchivement = new GSRequestData();
        switch (levelUpHero.level)
        {
            case 5:
                requestLvAchivement.AddString("shortCode", "AR_RAISE_HERO_5");
            break;

            case 20:
                requestLvAchivement.AddString("shortCode", "AR_RAISE_HERO_20");
            break;

            case 50:
                requestLvAchivement.AddString("shortCode", "AR_RAISE_HERO_50");
            break;
        }

        GameClient.SendEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA",
                                    requestLvAchivement, false);

        var request = new GSRequestData();
        request.AddNumber("heroUniqueId", levelUpHero.uniqueId);

        // darkElixirConsumed is sent only when elixir was spent, so a level-up paid for by
        // experience alone omits it.
        if (darkElixirConsumed > 0) {
            request.AddNumber("darkElixirConsumed", darkElixirConsumed);
        }
        GameClient.SendEventRequest("HERO_LEVEL_UP", "EVENT_DATA",
                                    request, false);
    }

    /// <summary>
    /// Acts on the mode set by the last ShowLevelUpHero or ShowSynthesisHero call.
    /// </summary>
    public void ConfirmOnClick() {

        switch (GuiController.instance.heroPanel.mode) {
        case HeroPanel.HeroPanelMode.Strengthen:
            if (!levelUpHero.CanLevelUp) {
                // if dark elixir in possession is insufficient, show alert
                int missingExp = levelUpHero.expForLevelUp - levelUpHero.experience;
                if (Game.instance.darkElixir < missingExp) {
                    // Example: missing 60 with 20 dark elixir held leaves a shortfall of 40. That
                    // amount is converted to a gem price, and the shop offer appears only when the
                    // player has fewer gems than that price.
                    float cost = missingExp - Game.instance.darkElixir;
                    float gemCost = GameConfig.GetGemsToBuyNectar(cost);
                    if (gemCost > Game.instance.gems) {
                        string title = Language.Get("buildResourceInsufficient", "UIStrings");
                        string text = Language.Get("buildGemsInsufficientText", "UIStrings");

                        AlertPanel.Show(title, text, (bool ok) => {
                                if (ok) {
                                    GuiController.instance.shopPanel.ShowTreasure();
                                    GuiController.instance.PushPanelAfterGoHome(GuiController.instance.shopPanel);
                                }
                                }, true);
                        return;
                    }
                    else {
                        string title = Language.Get("buildResourceInsufficient", "UIStrings");
                        string text = Language.Get("buildDarkElixirInsufficientText", "UIStrings");
                        // The alert text takes two values, gemCost × 25 and gemCost. For example,
                        // 2 gems gives 50.
                        float cast = gemCost * 25f;
                        text = string.Format(text, cast, gemCost);

                        AlertPanel.Show(title, text, (bool ok) => {
                                if (ok) {
                                    var request = new GSRequestData();
                                    request.AddNumber("gems", gemCost);
                                    GameClient.SendEventRequest("BUY_NECTAR", "EVENT_DATA", 
                                                                request, (response) => {
                                                                    // A successful purchase only refreshes the view and
                                                                    // does not level up; the player confirms again, and
                                                                    // the elixir path below then applies.
                                                                    ShowLevelUpHero();
                                                                }, (errorResponse) => {
                                                                }, true);
                                }
                                }, true);
                        return;
                    }
                }

                AlertPanel.LocalizedShow("useNectarLevelUpTitle", "useNectarLevelUpText", 
                                         missingExp, (bool ok) => {
                                             if (ok) {
                                                 // Elixir is deducted locally before LevelUpHero.
                                                 // missingExp is also passed so the server request
                                                 // records the amount.
                                                 Game.instance.darkElixir -= missingExp;

                                                 LevelUpHero(levelUpHero, missingExp);

                                                 PathologicalGames.PoolManager.Pools["main"].
                                                     Spawn("HeroLevelUp", characterImage.gameObject.transform.position, Quaternion.identity);
                                             }
                                         }, hideBack: true);
            }
            else {
                // Here CanLevelUp is true, so the level-up goes through with no elixir cost and no
                // confirmation.
                LevelUpHero(levelUpHero);

                PathologicalGames.PoolManager.Pools["main"].
                    Spawn("HeroLevelUp", characterImage.gameObject.transform.position, Quaternion.identity);
            }
            break;

        case HeroPanel.HeroPanelMode.Synthesis:
            // if base hero's synth level maximum, show alert
            if (baseHero.synthCount >= 4) {
                AlertPanel.LocalizedShow("heroCantShinka", "heroCantShinkaText", (bool ok) => {
                                         }, false);
                return;
            }

            // Compares by reference with the hero on the altar under the grid cursor and aborts on
            // a mismatch. This keeps synthesis tied to the altar the player opened.
            if (GridCursor.instance.gridObject.GetComponent<HeroAltar>().heroInstance != baseHero) {
                Debug.LogError("Base hero is incorrect!!!");
                return;
            }

            // The synth count is raised locally before the update is sent with both unique ids.
            baseHero.synthCount++;

            GuiController.instance.heroPanel.SendSynthUpdate(baseHero.uniqueId, synthHero.uniqueId);

            // Removing synthHero from the list and clearing the field means it cannot be used
            // again from this panel.
            Game.instance.heroes.Remove(synthHero);
            _synthHero = null;

            GuiController.instance.GoVillage();

            // The effect is placed at the hero panel's current card, read after GoVillage has been
            // called.
            Vector3 effectPos = GuiController.instance.heroPanel.currentHeroCard.gameObject.transform.position;
            PathologicalGames.PoolManager.Pools["main"].
                Spawn("HeroEvolve", effectPos, Quaternion.identity);

            baseHero.definition.PlayVoice(15);
            break;
        }
    }

    /// <summary>
    /// Toggles between the status widget and the skill view, so exactly one of the two is active
    /// after each call.
    /// </summary>
    public void SwitchViewInfo() {
        heroStatus.gameObject.SetActive(!heroStatus.gameObject.activeSelf);
        skill.gameObject.SetActive(!heroStatus.gameObject.activeSelf);
    }
}
