/*
 * Drives one shop entry, which is either a unit definition handed in through the panel's item
 * interface or a GameSparks store item set up by SetInfoForGsItem. Setting the unit fills the
 * labels, icon, cost and built count. UpdateDisplay runs on enable and on start, and shades the
 * entry when canPurchaseUnit fails or when a shield of its kind is still running. OnBuy goes to
 * PurchaseUnit, which sends gem packs through the store purchase and a Google Play receipt
 * request, other GameSparks items through a virtual-goods purchase and consume, and units into
 * building placement in the village. Update keeps the shield countdown label current while the
 * shade is up.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;
using UnityEngine;
using SimpleJSON;
using OBREZA;

public class ShopButton : MonoBehaviour, PanelController.IItem<UnitDefinition>
{
    [SerializeField]
    UILabel nameLabel;

    [SerializeField]
    UILabel timeLabel;

    [SerializeField]
    UILabel builtLabel;

    [SerializeField]
    UI2DSprite icon2DSprite;

    [SerializeField]
    GameObject shadeGameObject;

    [SerializeField]
    UILabel shieldPurchaseTimer;

    [SerializeField]
    UILabel quantityLabel;

    [SerializeField]
    Animation newIconAnim;

    /// <summary>
    /// Set true by SetInfoForGsItem or SetGsItemIconAndCost. While true, UpdateDisplay, Update and
    /// PurchaseUnit take the short-code paths instead of the unit paths.
    /// </summary>
    public bool isGameSparksItem = false;
    /// <summary>
    /// Picks the shield timer, the purchase route and whether a consume request follows.
    /// SetInfoForGsItem assigns it only after SetGsItemIconAndCost has run, so that method works
    /// from its parameter instead.
    /// </summary>
    public string GS_itemShortCode = string.Empty;
    /// <summary>
    /// Subtracted from Game.instance.gems after a successful virtual-goods purchase of a shield,
    /// staminaPotion or Gacha_Premium_Ticket.
    /// </summary>
    public float GS_itemCost = 0f;

    [SerializeField]
    CostView costView;

    /// <summary>
    /// Seconds left on the matching shield, copied from Game only while the shade is active.
    /// Otherwise it keeps its last value.
    /// </summary>
    double timer = 0;

    /// <summary>
    /// Number of this unit on the map, refreshed by the unit setter and by isNew. canPurchaseUnit
    /// compares it with unitMaxQuantity.
    /// </summary>
    int unitQuantity = 0;
    /// <summary>
    /// Cap for the current town hall level. A cap of 0 makes canPurchaseUnit skip the cap check.
    /// </summary>
    int unitMaxQuantity = 0;

    UnitDefinition _unit;

    /// <summary>
    /// The drag-scroll component on the shade lets a drag that starts on a shaded entry still
    /// scroll the list behind it.
    /// </summary>
    void Awake()
    {
        shadeGameObject.AddComponent<UIDragScrollView>();
    }

    /// <summary>
    /// Refreshes each time the entry is re-enabled, so the shade and new badge follow changes made
    /// while the panel was hidden.
    /// </summary>
    void OnEnable()
    {
        UpdateDisplay();
    }

    void Start()
    {
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        // canPurchaseUnit may also show shieldPurchaseTimer with a reason text as a side effect of
        // this read.
        if (shadeGameObject)
        {
            shadeGameObject.SetActive(!canPurchaseUnit);
        }

        // The badge animation plays only while isNew holds. Otherwise its object is hidden.
        if (newIconAnim != null)
        {
            if (isNew)
            {
                newIconAnim.gameObject.SetActive(true);
                newIconAnim.Play();
            }
            else
            {
                newIconAnim.gameObject.SetActive(false);
            }
        }

        // For store items the unit is usually null and the cap is 0, so the check above leaves the
        // shade off. This block then sets shade and countdown label purely from the shield state.
        if (shadeGameObject && isGameSparksItem)
        {
            bool active = false;
            // Example: shield_2day with shield2Timer at 3600 sets active to true, so the shade and
            // countdown show. Any other code hides both.
            switch (GS_itemShortCode)
            {
                case "shield_1day":
                    if (Game.instance.shield1Timer > 0)
                    {
                        active = true;
                    }
                    break;
                case "shield_2day":
                    if (Game.instance.shield2Timer > 0)
                    {
                        active = true;
                    }
                    break;
                case "shield_7day":
                    if (Game.instance.shield7Timer > 0)
                    {
                        active = true;
                    }
                    break;
                default:
                    active = false;
                    break;
            }
            shadeGameObject.SetActive(active);
            shieldPurchaseTimer.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Clears the badge only when the town hall meets the unit's requirement and the badge is
    /// visible. Writing 1 under "new" plus the unit id makes isNew return false for good.
    /// </summary>
    public void MarkNotNew()
    {
        if (unit != null)
        {
            int TownHallReq = unit.GetRequirementValue(UnitUpgradeRequirementType.TownHallLevel, 1);
            if (TownHall.level >= TownHallReq && newIconAnim.gameObject.activeSelf)
            {
                newIconAnim.gameObject.SetActive(false);
                PlayerPrefs.SetInt("new" + unit.idString, 1);
            }
        }
    }

    /// <summary>
    /// True only when the town hall level equals the unit's town hall requirement exactly, none of
    /// the unit is on the map, and the "new" key is still unset. Example: requirement 3 with town
    /// hall 3 and none built gives true, while town hall 4 gives false. Reading it also refreshes
    /// unitQuantity.
    /// </summary>
    private bool isNew
    {
      get {
          if (unit != null)
          {
              unitQuantity = Game.instance.map.Count(unit);
              int TownHallReq = unit.GetRequirementValue(UnitUpgradeRequirementType.TownHallLevel, 1);
              if (TownHall.level == TownHallReq && unitQuantity == 0)
              {
                  if (PlayerPrefs.GetInt("new" + unit.idString, 0) == 0) 
                  {
                      return true;
                  }
                  else 
                  {
                      return false;
                  }
              }
          }
          return false;
      }
    }

    void Update()
    {
        if (isGameSparksItem)
        {
            // The timer copies the shield time only while the shade is showing, so a hidden entry
            // never restarts its countdown here.
            switch (GS_itemShortCode)
            {
                case "shield_1day":
                    if (shadeGameObject.activeSelf) 
                    {
                        timer = Game.instance.shield1Timer;
                    }
                    break;
                case "shield_2day":
                    if (shadeGameObject.activeSelf)
                    {
                        timer = Game.instance.shield2Timer;
                    }
                    break;
                case "shield_7day":
                    if (shadeGameObject.activeSelf)
                    {
                        timer = Game.instance.shield7Timer;
                    }
                    break;
            }
            // Once the time reaches 0 the shade is dropped so the item can be bought again. While
            // it is above 0 the label shows the formatted time left.
            if (timer > 0)
            {
                shieldPurchaseTimer.text = GameConfig.FormatTime((float)timer, true, "timeNone");
            } 
            else 
            {
                shadeGameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Write-only entry point of the panel item interface. It forwards to the unit setter so the
    /// panel gets the same full refresh.
    /// </summary>
    public UnitDefinition data
    {
        set
        {
            unit = value;
        }
    }

    public UnitDefinition unit
    {
        get
        {
            return _unit;
        }

        set
        {
            _unit = value;

            // A null or destroyed definition leaves all labels as they were.
            if (_unit)
            {
                unitQuantity = Game.instance.map.Count(_unit);
                // quantities is indexed by town hall level minus one, so level 1 reads index 0.
                // TownHall.level must be at least 1 and within the array.
                unitMaxQuantity = _unit.quantities[TownHall.level - 1];

                nameLabel.text = _unit.name;

                if (icon2DSprite != null)
                {
                    icon2DSprite.sprite2D = _unit.LoadShopSprite();
                    Vector2 rectSize = icon2DSprite.sprite2D.textureRect.size;
                    icon2DSprite.MakePixelPerfect();
                    // Icons narrower than 65 after the pixel-perfect resize are doubled, so 60x80
                    // becomes 120x160.
                    if (icon2DSprite.width < 65)
                    {
                        icon2DSprite.width *= 2;
                        icon2DSprite.height *= 2;
                    }
                    // Three specific heights get fixed vertical offsets. Other heights keep their
                    // current position.
                    if (icon2DSprite.height == 320)
                    {
                        icon2DSprite.transform.localPosition = new Vector3(0, 87, 0);
                    }
                    if (icon2DSprite.height == 192)
                    {
                        icon2DSprite.transform.localPosition = new Vector3(0, 48, 0);
                    }
                    if (icon2DSprite.height == 128)
                    {
                        icon2DSprite.transform.localPosition = new Vector3(0, 35, 0);
                    }
                }

                if (builtLabel != null)
                {
                    // Example: 2 built against a cap of 4 shows "2/4".
                    builtLabel.text = unitQuantity + "/" + unitMaxQuantity;
                }

                if (timeLabel != null)
                {
                    // Build time and cost come from levels[0], the first level, which is the level
                    // a newly placed copy starts at.
                    float time = _unit.levels[0].time;
                    timeLabel.text = GameConfig.FormatTime(time, true, "timeNone");
                }

                if (shieldPurchaseTimer != null)
                {
                    // Hidden first so that it shows only if canPurchaseUnit below writes a reason
                    // into it.
                    shieldPurchaseTimer.gameObject.SetActive(false);
                }

                costView.SetCost(_unit.levels[0].costType, _unit.levels[0].cost, false);

                if (shadeGameObject)
                {
                    shadeGameObject.SetActive(!canPurchaseUnit);
                }
            }
        }
    }

    /// <summary>
    /// The badge is cleared before the purchase attempt, so it goes away even when the purchase is
    /// refused.
    /// </summary>
    public void OnBuy()
    {
        MarkNotNew();
        PurchaseUnit();
    }

    /// <summary>
    /// Checks run in order: cap, then town hall requirement, then whether the first-level cost
    /// exceeds the maximum storage of its resource. The first failure writes its reason into
    /// shieldPurchaseTimer and shows it. Example: a cost of 5000 gold against a gold maximum of
    /// 4000 returns false with the storage text. With a null unit and a cap of 0 it returns true
    /// and does not touch the label.
    /// </summary>
    private bool canPurchaseUnit
    {
        get
        {
            bool canPurchase = true;

            if (unitQuantity >= unitMaxQuantity && unitMaxQuantity > 0)
            {
                canPurchase = false;
                shieldPurchaseTimer.gameObject.SetActive(true);
                shieldPurchaseTimer.text = Language.Get("maxStructuresBuilt", "UIStrings");
            }
            else if (unit != null)
            {
                int TownHallReq = unit.GetRequirementValue(UnitUpgradeRequirementType.TownHallLevel, 1);
                if (TownHall.level < TownHallReq)
                {
                    canPurchase = false;
                    shieldPurchaseTimer.gameObject.SetActive(true);
                    shieldPurchaseTimer.text = string.Format(Language.Get("townHallLevelRequired", "UIStrings"), TownHallReq);
                }
                else if (unit.levels[0].cost > Game.instance.GetResourceMax(unit.levels[0].costType))
                {
                    canPurchase = false;
                    shieldPurchaseTimer.gameObject.SetActive(true);
                    shieldPurchaseTimer.text = Language.Get("resourceStorageLimit", "UIStrings");
                }
            }

            return canPurchase;
        }
    }

    void IOS_PurchaseUnit()
    {
    }

    /// <summary>
    /// Blocks input and turns off reloadOnPause while the store dialog is open. The store failure
    /// path, the receipt error path, the consume reply and a Purchase call that returns false each
    /// undo both.
    /// </summary>
    void Android_PurchaseUnit()
    {
        Debug.LogError("Android Purchase Unit !!!");
        LevelLoader.reloadOnPause = false;
        BusyPanel.Block();
        // The result carries the store's signed data and signature, which are passed as-is to
        // GameSparks for verification.
        bool success = ShopPanel.instance.Purchase(GS_itemShortCode, delegate(ShopPanel.IAPurchaseResult result) {
            if(result.success) {
                // Send receipt to GameSparks...
                new GooglePlayBuyGoodsRequest()
                    .SetSignedData(result.signedData)
                    .SetSignature(result.signature)
                    .Send((response) =>
                    {
                        // Receipt verfied and package granted....

                        // Clean up local data...
                        PlayerPrefs.DeleteKey("purchaseItem");
                        // These stored purchase keys are removed only after GameSparks has
                        // accepted the receipt.
                        PlayerPrefs.DeleteKey("purchaseSignature");
                        PlayerPrefs.DeleteKey("purchaseSignedData");

                        // Consumes one of the granted goods right away. Only its reply releases
                        // the block on the success path.
                        new GameSparks.Api.Requests.ConsumeVirtualGoodRequest ()
                            .SetQuantity(1)
                            .SetShortCode(GS_itemShortCode)
                            .Send((response2) => {
                            // Done purchase and consuming the item....
                            BusyPanel.Unblock();
                            LevelLoader.reloadOnPause = true;
                        });
                    } ,(errorResponse) =>
                    {
                        BusyPanel.Unblock();
                        LevelLoader.reloadOnPause = true;
                        Debug.LogError("GooglePlayBuyGoodsRequest Failed: " + errorResponse.JSONString);
                    });
                } else {
                    Debug.LogError("Android Purchase Unit Failed !!!");
                    LevelLoader.reloadOnPause = true;
                    BusyPanel.Unblock();
            }
        } );
        if (!success) {
            BusyPanel.Unblock();
            LevelLoader.reloadOnPause = true;
        }
    }

    /// <summary>
    /// Buys one of the short code's virtual goods with GameSparks currency type 4, then applies the
    /// effect locally.
    /// </summary>
    void GS_PurchaseUnit()
    {
        BusyPanel.Block();

        new GameSparks.Api.Requests.BuyVirtualGoodsRequest()
            .SetCurrencyType(4)
            .SetQuantity(1)
            .SetShortCode(GS_itemShortCode)
            .Send((response) =>
        {
            // On error nothing local changes and the block is released at the end of the callback.
            if (response.HasErrors)
            {
                Debug.LogError("Purchase " + nameLabel.text + " failed !!!");
            }
            else
            {
                switch (GS_itemShortCode)
                {
                    case "gem_100":
                    case "gem_500":
                    case "gem_1200":
                    case "gem_2500":
                    case "gem_6500":
                    case "gem_14000":
                        break;
                    case "shield_1day":
                        // The timer is the span from now to five days on, which is 432000 seconds.
                        // The 2-day and 7-day codes below use 10 and 30 days, giving 864000 and
                        // 2592000. Gems are reduced locally by GS_itemCost, and the shade and
                        // countdown appear straight away.
                        Game.instance.shield1Timer = (float)(DateTime.Now.AddDays(5) - DateTime.Now).TotalSeconds;
                        Game.instance.gems -= GS_itemCost;
                        shadeGameObject.SetActive(true);
                        shieldPurchaseTimer.gameObject.SetActive(true);
                        break;
                    case "shield_2day":
                        Game.instance.shield2Timer = (float)(DateTime.Now.AddDays(10) - DateTime.Now).TotalSeconds;
                        Game.instance.gems -= GS_itemCost;
                        shadeGameObject.SetActive(true);
                        shieldPurchaseTimer.gameObject.SetActive(true);
                        break;
                    case "shield_7day":
                        Game.instance.shield7Timer = (float)(DateTime.Now.AddDays(30) - DateTime.Now).TotalSeconds;
                        Game.instance.gems -= GS_itemCost;
                        shadeGameObject.SetActive(true);
                        shieldPurchaseTimer.gameObject.SetActive(true);
                        break;
                    case "staminaPotion":
                        Game.instance.gems -= GS_itemCost;
                        break;
                    case "Gacha_Premium_Ticket":
                        Game.instance.gems -= GS_itemCost;
                        break;
                }

                // staminaPotion and the gacha ticket stay in the GameSparks inventory. Every other
                // code is consumed, though gem codes normally take the Android route and never
                // reach here.
                if (GS_itemShortCode != "staminaPotion" && GS_itemShortCode != "Gacha_Premium_Ticket")
                {
                    // A second Block is taken for the consume request and released in its
                    // callback. The outer Block is released at the end of this purchase callback.
                    BusyPanel.Block(); 
                    new GameSparks.Api.Requests.ConsumeVirtualGoodRequest()
                        .SetQuantity(1)
                        .SetShortCode(GS_itemShortCode)
                        .Send((response2) =>
                    {
                        if (response2.HasErrors)
                        {
                            Debug.LogError("Consume " + nameLabel.text + " failed !!!");
                        }
                        else
                        {
                            if (response2 != null && response2.ScriptData != null)
                            {
                                // For shields, the PlayerShield value from the consume script data
                                // becomes the game's shield expiry, and the shield widget is
                                // flagged to redraw.
                                JSONNode data = JSON.Parse(response2.ScriptData.JSON);
                                switch (GS_itemShortCode)
                                {
                                    case "shield_1day":
                                    case "shield_2day":
                                    case "shield_7day":
                                        Game.instance.shieldExpiry = data["PlayerShield"];
                                        Widget_Shield.refresh = true;
                                        break;
                                }

                            }
                        }
                        BusyPanel.Unblock();
                    });
                }
                
            }

            BusyPanel.Unblock();
        });

    }

    /// <summary>
    /// Store items go by short code: the listed gem packs use the Android store flow and every
    /// other code uses the GameSparks virtual-goods flow. Units must exist and pass
    /// canPurchaseUnit, which plays the error sound on refusal. They then switch the view to the
    /// village and spawn their prefab for placement. Units without a prefab are refused with the
    /// same sound.
    /// </summary>
    void PurchaseUnit()
    {
        Debug.Log("GameSparksItem: " + isGameSparksItem);

        if (isGameSparksItem)
        {
            switch (GS_itemShortCode)
            {
                case "gem_100":
                    Android_PurchaseUnit();
                    break;
                case "gem_500":
                    Android_PurchaseUnit();
                    break;
                case "gem_1200":
                    Android_PurchaseUnit();
                    break;
                case "gem_2500":
                    Android_PurchaseUnit();
                    break;
                case "gem_6500":
                    Android_PurchaseUnit();
                    break;
                case "gem_14000":
                    Android_PurchaseUnit();
                    break;
                default:
                    GS_PurchaseUnit();
                    break;
            }
            return;
        }

        if (!unit)
        {
            Debug.LogError("No unit selected.");
            return;
        }

        if (!canPurchaseUnit)
        {
            Debug.Log("Can not purchase " + unit.name + ".");
            MasterAudio.PlaySoundAndForget("UI Error");
            return;
        }

        GridCursor.instance.ForceDetach();

        if (unit.prefab)
        {
            var costType = unit.levels[0].costType;
            var cost = unit.levels[0].cost;

            var resource = Game.instance.GetResource(costType);
            var costFactor = 1f;

            GuiController.instance.GoVillage();
            GameController.instance.SpawnBuilding(unit.prefab, true);
        }
        else
        {
            Debug.Log("Treasure Category Removed");
            MasterAudio.PlaySoundAndForget("UI Error");
            return;
        }
    }

    /// <summary>
    /// Sets the cost view and quantity label per code, shades running shields, and prefixes the
    /// GameObject name with a three-digit order. For example, gem_1200 has order 3 and gets "003"
    /// in front of the name, which sorts the shop entries by name. Codes not listed, gem_100 among
    /// them, keep order 0 and leave the label and cost as they were. Each call adds another prefix.
    /// </summary>
    void SetGsItemIconAndCost(string shortCode, CostView costView, float cost)
    {
        isGameSparksItem = true;   

        LoadGsItemIcon(shortCode);

        int order = 0;
        bool moreDigits = false;
        switch (shortCode)
        {
            case "shield_1day":
                order = 0;
                costView.SetCost(ResourceType.Gems, cost, false);
                quantityLabel.text = "1日";
                if (Game.instance.shield1Timer > 0)
                {
                    shadeGameObject.SetActive(true);
                }
                break;
            case "shield_2day":
                order = 1;
                costView.SetCost(ResourceType.Gems, cost, false);
                quantityLabel.text = "2日";
                if (Game.instance.shield2Timer > 0)
                {
                    shadeGameObject.SetActive(true);
                }
                break;
            case "shield_7day":
                order = 2;
                costView.SetCost(ResourceType.Gems, cost, false);
                quantityLabel.text = "7日";
                if (Game.instance.shield7Timer > 0)
                {
                    shadeGameObject.SetActive(true);
                }
                break;
            case "gem_500":
                order = 2;
                quantityLabel.text = "500";
                moreDigits = true;
                costView.SetCost(ResourceType.Gems, cost, true);
                break;
            case "gem_1200":
                order = 3;
                quantityLabel.text = "1200";
                moreDigits = true;
                costView.SetCost(ResourceType.Gems, cost, true);
                break;
            case "gem_2500":
                order = 4;
                quantityLabel.text = "2500";
                moreDigits = true;
                costView.SetCost(ResourceType.Gems, cost, true);
                break;
            case "gem_6500":
                order = 5;
                quantityLabel.text = "6500";
                moreDigits = true;
                costView.SetCost(ResourceType.Gems, cost, true);
                break;
            case "gem_14000":
                order = 6;
                quantityLabel.text = "14000";
                moreDigits = true;
                costView.SetCost(ResourceType.Gems, cost, true);
                break;
            case "gold_item_10":
                order = 7;
                quantityLabel.text = "10%";
                costView.SetCost(ResourceType.Gold, cost, true);
                break;
            case "gold_item_50":
                order = 8;
                quantityLabel.text = "50%";
                costView.SetCost(ResourceType.Gold, cost, true);
                break;
            case "gold_item_100":
                order = 9;
                quantityLabel.text = "100%";
                costView.SetCost(ResourceType.Gold, cost, true);
                break;
            case "elixir_item_10":
                order = 10;
                quantityLabel.text = "10%";
                costView.SetCost(ResourceType.Elixir, cost, true);
                break;
            case "elixir_item_50":
                order = 11;
                quantityLabel.text = "50%";
                costView.SetCost(ResourceType.Elixir, cost, true);
                break;
            case "elixir_item_100":
                order = 12;
                quantityLabel.text = "100%";
                costView.SetCost(ResourceType.Elixir, cost, true);
                break;
            case "dark_elixir_item_10":
                order = 13;
                quantityLabel.text = "10%";
                costView.SetCost(ResourceType.DarkElixir, cost, true);
                break;
            case "dark_elixir_item_50":
                order = 14;
                quantityLabel.text = "50%";
                costView.SetCost(ResourceType.DarkElixir, cost, true);
                break;
            case "dark_elixir_item_100":
                order = 15;
                quantityLabel.text = "100%";             
                costView.SetCost(ResourceType.DarkElixir, cost, true);
                break;
        }

        // Gem packs replace the numeric cost with the store's price string for the code when
        // ShopPanel has one. A null keeps the gem cost set above.
        if (moreDigits)
        {
            string strCost = ShopPanel.instance.GetCost(shortCode);
            if (strCost != null)
            {
                costView.SetCost(strCost);
            }
        }
        name = order.ToString("000") + name;
        
    }

    public void SetInfoForGsItem(String name, float cost, string shortCode)
    {
        // Unit-only labels are hidden and the shade is cleared first. SetGsItemIconAndCost may
        // then shade the entry again for a shield that is still running.
        isGameSparksItem = true;
        if (builtLabel != null)
        {
            builtLabel.gameObject.SetActive(false);
        }
        if (timeLabel != null)
        {
            timeLabel.gameObject.SetActive(false);
        }

        nameLabel.text = Language.Get(shortCode, "ItemName");
        shadeGameObject.SetActive(false);

        SetGsItemIconAndCost(shortCode, costView, cost);
        GS_itemCost = cost;
        GS_itemShortCode = shortCode;
        
    }

    /// <summary>
    /// Loads the Resources asset "Items/" plus the code as a SpriteRenderer and copies its sprite
    /// into the icon. If nothing is found it logs the path and keeps the current icon.
    /// </summary>
    void LoadGsItemIcon(string fileName)
    {
        string path = "Items/" + fileName;

        SpriteRenderer sprite = Resources.Load<SpriteRenderer>(path);
        if (sprite != null)
        {
            icon2DSprite.sprite2D = sprite.sprite;
            icon2DSprite.MakePixelPerfect();
        }
        else
        {
            Debug.Log("No Icon at: " + path);
        }


    }
}
