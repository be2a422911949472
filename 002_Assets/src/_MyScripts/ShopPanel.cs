/*
 * Runs the shop screen and its Google Play purchases. The tab methods record the current category,
 * set the info labels and show one of three sub-panels. Building tabs list shop units from the
 * unit database. Treasure and shield tabs rebuild their buttons from a GameSparks virtual-goods
 * request filtered by tag. For billing, Purchase opens a pending result that the billing events
 * fill in. A successful receipt is saved to PlayerPrefs and consumed, and WaitForGameSparks hands
 * the result to the callback once GameSparks is available and authenticated.
 * CheckForInProgressPurchase resends any saved receipt to GameSparks after each inventory query.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Prime31;

public class ShopPanel : AnimatedPanel
{
	/// <summary>
	/// Records which tab is open; in this class the value is only read in PanelDidShow, to decide
	/// whether to start the shield tutorial.
	/// </summary>
	public enum ShopCategory
	{
		Treasure,
		Decorations,
		Resource,
		Army,
		Defense,
		Shield,
	}
	
	/// <summary>
	/// Assigned in Awake without checking for an existing instance, so the last ShopPanel to wake
	/// is the one returned.
	/// </summary>
	private static ShopPanel _instance;
	public static ShopPanel instance { get { return _instance; } }
	
	[SerializeField] private AnimatedPanel itemPanel;
	[SerializeField] private AnimatedPanel treasurePanel;
	[SerializeField] private AnimatedPanel shieldPanel;
	[SerializeField] private UIScrollView itemScrollView;
	[SerializeField] private UIGrid buttonGrid;
	/// <summary>
	/// Template that PopulateItems uses for building lists; it is hidden whenever the treasure or
	/// shield tab is open.
	/// </summary>
	[SerializeField] private GameObject firstButton;
	[SerializeField] private UIScrollView GS_itemScrollView;
	[SerializeField] private UIGrid GS_buttonGrid;
	[SerializeField] private UIScrollView shieldScrollView;
	[SerializeField] private UIGrid shieldButtonGrid;
	[SerializeField] private ShopButton gsItemButtonPrefab;
	[SerializeField] private ShopButton shieldButtonPrefab;
	[SerializeField] private Animation infoAnimation;
	[SerializeField] private UILabel infoTitleLabel;
	[SerializeField] private UILabel infoDescriptionLabel;
	
	/// <summary>
	/// Stays null until the first successful inventory query, and until then GetCost and
	/// GetStrippedCost return null.
	/// </summary>
	private List<GoogleSkuInfo> _products;
	/// <summary>
	/// Non-null while a purchase is in flight; Purchase refuses a new one until WaitForGameSparks
	/// sets this back to null.
	/// </summary>
	private IAPurchaseResult purchaseResult = null;
	public System.Action<IAPurchaseResult> purchaseCallback;
	
	private List<ShopButton> shieldButtons = new List<ShopButton>();
	private List<ShopButton> treasureButtons = new List<ShopButton>();

	/// <summary>
	/// Starts as Shield so the first PanelDidShow can run the shield tutorial before any tab has
	/// been pressed.
	/// </summary>
	private ShopCategory currentCategory = ShopCategory.Shield;
	 
	public override string placeName { get { return Language.Get("Shop", "PageName"); } }

	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		// The prefabs stay inactive so the templates never appear in a grid; each clone is
		// activated explicitly.
		gsItemButtonPrefab.gameObject.SetActive(false);
		shieldButtonPrefab.gameObject.SetActive(false);
		
		InitIAP();
	}
	
	/// <summary>
	/// Replaces the base hide completion: it plays the hide sound, releases one touch-blocker
	/// count, zeroes alpha and clears the animating flag before calling PanelDidHide, so a throw
	/// there is only logged and cannot leave input blocked.
	/// </summary>
	protected override void OnHideFinished()
	{
		if (!string.IsNullOrEmpty(sfxDidHide))
			MasterAudio.PlaySoundAndForget(sfxDidHide);
			
		TouchBlockerPanel.Unblock();
	    panel.alpha = 0f;
	    _isAnimating = false;
	
	    try
		{
			PanelDidHide();
		}
	    catch
		{
			Debug.LogError("PanelDidHide Failed " + name);
		}
	}

	protected override void PanelWillShow()
	{
	}

	protected override void PanelDidShow()
	{
		// A missing flag means the tutorial has never run; setting it right after makes it a
		// one-time event.
		if (currentCategory == ShopCategory.Shield && Game.instance.GetFlag("shieldTutorial") == null)
		{
			Tutorial.DoTutorialSeries("shield");
			Game.instance.SetFlag("shieldTutorial");
		}
	}
	
	/// <summary>
	/// Unity destroys the objects at the end of the frame, but the list is cleared at once so new
	/// buttons are not mixed with the old ones.
	/// </summary>
	private void DestroyTreasureOldEntries()
	{
		foreach (ShopButton goObj in treasureButtons)
			Destroy(goObj.gameObject);

		treasureButtons.Clear();
	}

	private void DestroyShieldOldEntries()
	{
		foreach (ShopButton goObj in shieldButtons)
			Destroy(goObj.gameObject);

		shieldButtons.Clear();
	}
	
	/// <summary>
	/// Clears the old treasure buttons before the request, so they disappear even if no goods come
	/// back. The busy overlay stays up until the response arrives, and then a button is cloned
	/// under GS_buttonGrid for each virtual good carrying shopTag.
	/// </summary>
	private void LoadGameSparksItems(string shopTag)
	{
		gsItemButtonPrefab.gameObject.SetActive(false);
		BusyPanel.Block();
		DestroyTreasureOldEntries();
		new ListVirtualGoodsRequest().Send((response) =>
		{
			BusyPanel.Unblock();
			if (response.VirtualGoods != null)
			{
				foreach (ListVirtualGoodsResponse._VirtualGood vg in response.VirtualGoods)
				{
					// Goods with no tags, or without this tag, are skipped; for example, loading
					// "TreasureStore" skips a good tagged only "ShieldStore".
					if (vg.Tags == null || !vg.Tags.Contains(shopTag))
						continue;
					
					var item = Instantiate(gsItemButtonPrefab) as ShopButton;	
					item.gameObject.SetActive(true);
					item.transform.parent = GS_buttonGrid.transform;
					item.transform.localScale = Vector3.one;
					item.transform.localRotation = Quaternion.identity;
					GS_buttonGrid.AddChild(item.transform);

					item.isGameSparksItem = true;
					item.name = vg.ShortCode;
					treasureButtons.Add(item);
					
					float iapCost = 0f;
					// The listed gem codes get fixed display amounts and the nine resource item
					// codes get 0. Any other code uses the absolute value of Currency4Cost, so a
					// good with Currency4Cost of -30 shows 30.
					switch (vg.ShortCode)
					{
					case "gem_500":
						iapCost = 500f;
						break;
					case "gem_1200":
						iapCost = 1000f;
						break;
					case "gem_2500":
						iapCost = 2000f;
						break;
					case "gem_6500":
						iapCost = 5000f;
						break;
					case "gem_14000":
						iapCost = 9800f;
						break;
					
					case "gold_item_10":
					case "gold_item_50":
					case "gold_item_100":
					case "elixir_item_10":
					case "elixir_item_50":
					case "elixir_item_100":
					case "dark_elixir_item_10":
					case "dark_elixir_item_50":
					case "dark_elixir_item_100":
						iapCost = 0f;
						break;
					default:
						iapCost = Mathf.Abs((float)vg.Currency4Cost.Value);
						break;
					}
					item.SetInfoForGsItem(vg.Name, iapCost, vg.ShortCode);
					// Linking the drag script to the scroll view lets a drag that starts on a
					// button scroll the list.
					item.GetComponent<UIDragScrollView>().scrollView = GS_itemScrollView;
				}
			
				// Grid layout happens once after all children are added rather than per button.
				GS_buttonGrid.Reposition();
			}
		});
	}
	
	/// <summary>
	/// Same flow as LoadGameSparksItems, but for the shield grid and shieldButtons. The clone's
	/// name is left unchanged, and the cost always comes from Currency4Cost.
	/// </summary>
	private void LoadGameSparksShields(string shopTag)
	{
		shieldButtonPrefab.gameObject.SetActive(false);
		BusyPanel.Block();
		DestroyShieldOldEntries();
		new ListVirtualGoodsRequest().Send((response) =>
		{
			BusyPanel.Unblock();
			if (response.VirtualGoods != null)
			{
				foreach (ListVirtualGoodsResponse._VirtualGood vg in response.VirtualGoods)
				{
					if (vg.Tags == null || !vg.Tags.Contains(shopTag))
						continue;
					
					var item = Instantiate(shieldButtonPrefab) as ShopButton;	
					item.gameObject.SetActive(true);
					item.transform.parent = shieldButtonGrid.transform;
					item.transform.localScale = Vector3.one;
					item.transform.localRotation = Quaternion.identity;
					shieldButtonGrid.AddChild(item.transform);
					item.isGameSparksItem = true;
					shieldButtons.Add(item);
					
					float iapCost = 0f;
					switch (vg.ShortCode)
					{
					default:
						iapCost = Mathf.Abs((float)vg.Currency4Cost.Value);
						break;
					}
					item.SetInfoForGsItem(vg.Name, iapCost, vg.ShortCode);
					item.GetComponent<UIDragScrollView>().scrollView = shieldScrollView;
				}
			
				shieldButtonGrid.Reposition();
			}
		});
	}

	/// <summary>
	/// Hides the other two sub-panels and the building template, then reloads the goods list from
	/// GameSparks on every visit; nothing is cached between visits.
	/// </summary>
	public void ShowTreasure()
	{
		currentCategory = ShopCategory.Treasure;
		ShowPanelDescription("shop_takara");
		shieldPanel.Hide();
		itemPanel.Hide();
		
		firstButton.SetActive(false);
		GS_itemScrollView.gameObject.SetActive(true);
		// Puts the scroll view back at the same local position each time the tab opens.
		GS_itemScrollView.transform.localPosition = new Vector3(-1, 0, 0);
		treasurePanel.Show();
		LoadGameSparksItems("TreasureStore");
	}

	/// <summary>
	/// The building tabs share PopulateButtonsWithCategory; the string passed to
	/// ShowPanelDescription is the key for the localized tab title and text.
	/// </summary>
	public void ShowResources()
	{
		currentCategory = ShopCategory.Resource;
		ShowPanelDescription("shop_shigen");
		PopulateButtonsWithCategory(UnitCategory.ResourceBuildings);
	}

	public void ShowDecorations()
	{
		currentCategory = ShopCategory.Decorations;
		ShowPanelDescription("shop_deco");
		PopulateButtonsWithCategory(UnitCategory.DecorationBuildings);
	}

	public void ShowArmy()
	{
		currentCategory = ShopCategory.Army;
		ShowPanelDescription("shop_gunji");
		PopulateButtonsWithCategory(UnitCategory.ArmyBuildings);
	}

	public void ShowDefenses()
	{
		currentCategory = ShopCategory.Defense;
		ShowPanelDescription("shop_bouei");
		PopulateButtonsWithCategory(UnitCategory.DefensiveBuildings);
	}

	public void ShowShield()
	{
		currentCategory = ShopCategory.Shield;
		ShowPanelDescription("shop_shield");
		firstButton.SetActive(false);
		treasurePanel.Hide();
		itemPanel.Hide();
		
		shieldScrollView.gameObject.SetActive(true);
		shieldScrollView.transform.localPosition = new Vector3(-1, 0, 0);
		shieldPanel.Show();
		LoadGameSparksShields("ShieldStore");
	}
	
	/// <summary>
	/// Hides the treasure and shield panels, re-enables the template button, fills buttonGrid from
	/// ShopUnits, and only then shows itemPanel.
	/// </summary>
	private void PopulateButtonsWithCategory(UnitCategory category)
	{
		treasurePanel.Hide();
		shieldPanel.Hide();
		itemScrollView.gameObject.SetActive(true);
		itemScrollView.transform.localPosition = new Vector3(-1, 0, 0);
		firstButton.gameObject.SetActive(true);
		PopulateItems(ShopUnits(category), firstButton, buttonGrid);
		itemPanel.Show();
	}
	
	/// <summary>
	/// Lazy iterator: the showInShop filter runs as PopulateItems enumerates the result.
	/// </summary>
	private IEnumerable<UnitDefinition> ShopUnits(UnitCategory category)
	{
		var units = UnitDatabase.instance.GetCategory(category);

		foreach (UnitDefinition unit in units)
		{
			if (unit.showInShop)
				yield return unit;
		}
	}
	
	#region IAP
	
	/// <summary>
	/// Starts Google billing; the result arrives later as billingSupportedEvent or
	/// billingNotSupportedEvent.
	/// </summary>
	private void InitIAP()
	{
		
		Debug.Log("Init Android IAP !!!");

		// The public key from the Android Developer Portal
		var key = @"YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		
		GoogleIAB.init( key );
	}
	
	/// <summary>
	/// Unity calls OnEnable before Start, so these handlers are attached before InitIAP runs.
	/// Detaching them in OnDisable keeps a disabled panel from handling billing events and prevents
	/// duplicate handlers on re-enable.
	/// </summary>
	void OnEnable()
	{
		// Listen to all billing events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
	}

	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
	}
	
	private void billingSupportedEvent()
	{
		Debug.Log( "billingSupportedEvent" );
		// Only these five SKUs are queried, so price lookups succeed only for them.
		string[] skus = new string[]
		{
			"gem_500", "gem_1200", "gem_2500", "gem_6500", "gem_14000"
		};
		GoogleIAB.queryInventory(skus);
	}
	
	
	private void billingNotSupportedEvent( string error )
	{
		Debug.Log( "billingNotSupportedEvent: " + error );
	}
	
	
	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		// Replaces the product list on every successful query, then retries any receipt that is
		// still saved.
		_products = skus;

		CheckForInProgressPurchase();
	}
	
	private void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}
	
	/// <summary>
	/// Returns the store's formatted price string for the SKU, or null if inventory has not loaded
	/// or the SKU is unknown.
	/// </summary>
	public string GetCost(string productId)
	{
		if (_products == null)
			return null;

		foreach (var item in _products)
		{
			if (item.productId.Equals(productId))
			{
				Debug.Log("Price for " + productId + " = " + item.price + " : " + (item.priceAmountMicros/1000000));
				return item.price;
			}
		}

		Debug.Log("No Price Found For " + productId);
		return null;
	}

	/// <summary>
	/// Returns the price in micros divided by one million as a string; for example, 120000000
	/// micros gives "120". Returns null in the same cases as GetCost.
	/// </summary>
	public string GetStrippedCost(string productId)
	{
		if (_products == null)
			return null;

		foreach (var item in _products)
		{
			if (item.productId.Equals(productId))
			{
				Debug.Log("Price for " + productId + " = " + item.price + " : " + (item.priceAmountMicros/1000000));
				return (item.priceAmountMicros/1000000).ToString();
			}
		}
		
		Debug.Log("No Price Found For " + productId);
		return null;
	}
	
	public void CheckAllPurchasesFromThisDevice()
	{
	}
	
	/// <summary>
	/// Keys are deleted only in the success callback, so a failed GameSparks request leaves the
	/// receipt in place to retry after the next inventory query. On success, one unit of the good
	/// whose short code equals the product id is consumed, and the busy overlay stays up until that
	/// reply arrives.
	/// </summary>
	public void CheckForInProgressPurchase()
	{
		Debug.Log("***** CheckForInProgressPurchase *******");
		Debug.Log("PurchaseItem: " + PlayerPrefs.HasKey("purchaseItem"));
		Debug.Log("purchaseSignature: " + PlayerPrefs.HasKey("purchaseSignature"));
		Debug.Log("purchaseSignedData: " + PlayerPrefs.HasKey("purchaseSignedData"));
		
		// All three keys are required; a partial set is neither sent nor removed.
		if (PlayerPrefs.HasKey("purchaseItem") && PlayerPrefs.HasKey("purchaseSignature") && PlayerPrefs.HasKey("purchaseSignedData"))
		{
			var purchaseId = PlayerPrefs.GetString("purchaseItem");
			var sig = PlayerPrefs.GetString("purchaseSignature");
			var signedData = PlayerPrefs.GetString("purchaseSignedData");

			BusyPanel.Block();
			var req = new GooglePlayBuyGoodsRequest();
			req.SetSignedData(signedData);
			req.SetSignature(sig);
			req.Send((response) =>
			{
				PlayerPrefs.DeleteKey("purchaseItem");
				PlayerPrefs.DeleteKey("purchaseSignature");
				PlayerPrefs.DeleteKey("purchaseSignedData");
				// Consume VirtualGoodResponse
				var consumeReq = new ConsumeVirtualGoodRequest();
				consumeReq.SetQuantity(1);
				consumeReq.SetShortCode(purchaseId);
				consumeReq.Send((response2) =>
				{
					BusyPanel.Unblock();
				});
			}, (errorResponse) =>
			{
				BusyPanel.Unblock();
				Debug.LogError("GooglePlayBuyGoodsRequest Failed: " + errorResponse.JSONString);
			});
		}
	}
	
	/// <summary>
	/// Returns false without doing anything if a purchase is already pending. Otherwise it stores
	/// the callback, opens a result marked not successful, blocks input and starts the Google flow;
	/// the unblock happens in WaitForGameSparks.
	/// </summary>
	public bool Purchase(string productId, System.Action<IAPurchaseResult> callback)
	{
		if (purchaseResult != null)
			return false;
		
		purchaseCallback = callback;
		
		purchaseResult = new IAPurchaseResult();
		purchaseResult.success = false;
		purchaseResult.cancel = false;
		purchaseResult.productId = productId;

		BusyPanel.Block();
		GoogleIAB.purchaseProduct( productId );
		return true;
	}
	
	private void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent" );
		// The purchase data kept here is what purchaseSucceededEvent later writes to PlayerPrefs
		// as purchaseSignedData.
		purchaseResult.signedData = purchaseData;
	}
	
	/// <summary>
	/// Clears the receipt fields and still goes through WaitForGameSparks, so the callback receives
	/// the failure and input is unblocked.
	/// </summary>
	private void purchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error );
		purchaseResult.error = error;
		purchaseResult.signature = null;
		purchaseResult.signedData = null;
		purchaseResult.cancel = false;
		purchaseResult.success = false;

		StartCoroutine(WaitForGameSparks());
	}
	
	private void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSuccessfulEvent: " + purchase );

		// The stripped cost is reported for every successful purchase, whether or not it matches
		// the pending one.
		EELineController.CPA_Purchase(GetStrippedCost(purchase.productId));
		
		// Only a purchase matching the pending product completes the pending result; any other
		// purchase goes to the queue below.
		if (purchaseResult != null && purchaseResult.productId.Equals(purchase.productId))
		{
			purchaseResult.error = null;
			purchaseResult.signature = purchase.signature;
			purchaseResult.cancel = false;
			purchaseResult.success = true;
			
			PlayerPrefs.SetString("purchaseItem", purchase.productId);
			PlayerPrefs.SetString("purchaseSignature", purchase.signature);
			PlayerPrefs.SetString("purchaseSignedData", purchaseResult.signedData);
			// The receipt is flushed to disk before consuming, so it survives if the app stops
			// before GameSparks confirms it.
			PlayerPrefs.Save();
			
			GoogleIAB.consumeProduct( purchase.productId );
			StartCoroutine(WaitForGameSparks());
		}
		else
		{
			// A standalone result is built for a purchase with no matching pending request. This
			// class only adds to the public queue and never reads from it.
			var res = new IAPurchaseResult();
			res.success = true;
			res.productId = purchase.productId;
			res.signature = purchase.signature;
			res.signedData = purchaseResult != null ? purchaseResult.signedData : null;

			purchaseResultQueue.Enqueue(res);
		}
	}
	
	/// <summary>
	/// Polls once per frame until GameSparks is both available and authenticated, then unblocks
	/// input and calls the callback. It then clears purchaseResult so Purchase can run again; the
	/// callback itself stays assigned.
	/// </summary>
	IEnumerator WaitForGameSparks()
	{
		while (!GameSparks.Core.GS.Available || !GameSparks.Core.GS.Authenticated)
		{
			yield return null;
		}
		
		BusyPanel.Unblock();
			
		if (purchaseCallback != null)
			purchaseCallback(purchaseResult);
			
		purchaseResult = null;
		
	}
	
	public Queue<IAPurchaseResult> purchaseResultQueue = new Queue<IAPurchaseResult>();
	
	public class IAPurchaseResult
	{
		public string productId;
		public string signature;
		public string signedData;
		public string error;
		public bool success;
		public bool cancel;
	}
	
	#endregion IAP
	
	#region UnitDescription
	
	/// <summary>
	/// Plays the info window animation if one is set. A null unitDefinition, tested through Unity's
	/// object-to-bool conversion, empties both labels instead of looking up text.
	/// </summary>
	public void ShowDescription(UnitDefinition unitDefinition)
	{
		if (infoAnimation != null)
		{
			infoAnimation.Play("WindowBack001Update");
		}
		
		if (infoTitleLabel) infoTitleLabel.text = unitDefinition ? Language.Get(unitDefinition.idString, "UnitName") : string.Empty;
		if (infoDescriptionLabel) infoDescriptionLabel.text = unitDefinition ? Language.Get(unitDefinition.idString, "UnitDescription") : string.Empty;
	}
	
	/// <summary>
	/// Uses a tab key with the same "UnitName" and "UnitDescription" sections that unit
	/// descriptions use.
	/// </summary>
	public void ShowPanelDescription(string suffix)
	{
		if (infoTitleLabel) infoTitleLabel.text = Language.Get(suffix, "UnitName");
		if (infoDescriptionLabel) infoDescriptionLabel.text = Language.Get(suffix, "UnitDescription");
	}
	
	#endregion UnitDescription
}
