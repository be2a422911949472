/*
 * Shows the player's mail in four tabs (attack log, defense log, text inbox and gifts), built from
 * the server's "MAIL_GET" response. Start subscribes to the MAIL_GET and MAIL_GIFT_DELETE events,
 * waits for authentication, then requests mail. GetMailsResponse sorts the returned playerMails by
 * category into four JSON arrays kept on Game.instance, and UpdateDisplay reads those arrays back
 * to fill a reusable widget list per tab. The static forceGet flag lets other code ask for a
 * refetch the next time the panel shows. GetAllGifts removes every gift entry locally and sends
 * their mail ids in one MAIL_GIFT_DELETE request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using SimpleJSON;

public class MailPanel : AnimatedPanel
	{
	public Widget_MailEntry widgetMailEntry;
	public Widget_InboxEntry widgetInboxEntry;
	public Widget_GiftMailEntry widgetGiftMailEntry;

	public GameObject attackLog;
	public GameObject defenseLog;
	public GameObject inbox;
	public GameObject present;

	public UILabel noDefenseLabel;
	public UILabel noAttackLabel;
	public UILabel noInboxLabel;
	public UILabel noGiftLabel;

	public UIGrid attackLogGrid;
	public UIGrid defenseLogGrid;
	public UIGrid inboxLogGrid;
	public UIGrid giftLogGrid;

	//全体
	public UIToggle btn_DefenseLog;
	public UIToggle btn_AttackLog;
	public UIToggle btn_InboxLog;
	public UIToggle btn_PresentLog;
	[SerializeField] private UIPanel defenseLogPanel;
	[SerializeField] private UIPanel attackLogPanel;
	[SerializeField] private UIPanel inboxLogPanel;
	[SerializeField] private UIPanel presentLogPanel;
	[SerializeField] private UISprite defensePanelActive;
	[SerializeField] private UISprite attackPanelActive;
	[SerializeField] private UISprite inboxPanelActive;
	[SerializeField] private UISprite presentPanelActive;

	[SerializeField] private UILabel presentsRemaining;

	public UIScrollView inboxLogScrollView;

	/// <summary>
	/// Local references to the arrays held on Game.instance; GetMailsResponse and UpdateDisplay
	/// both reassign them, so the Game.instance copies are what persists between panel instances.
	/// </summary>
	private JSONArray attackMails;
	private JSONArray defenseMails;
	private JSONArray inboxMails;
	private JSONArray giftMails;

	/// <summary>
	/// Widget pools indexed like the mail arrays: UpdateDisplay reuses entry j for mail j,
	/// instantiates any extra it needs and destroys the surplus from the end.
	/// </summary>
	private List<Widget_MailEntry> defenseWidgets = new List<Widget_MailEntry>();
	private List<Widget_MailEntry> attackWidgets = new List<Widget_MailEntry>();
	private List<Widget_InboxEntry> inboxWidgets = new List<Widget_InboxEntry>();
	/// <summary>
	/// GetAllGifts also removes entries from this list, and its Count is the number
	/// UpdateGiftRemaining displays.
	/// </summary>
	public List<Widget_GiftMailEntry> giftWidgets = new List<Widget_GiftMailEntry>();

	/// <summary>
	/// When set before the panel shows, PanelWillShow fetches mail again and the response redraws
	/// the lists; GetMailsResponse clears it after every response.
	/// </summary>
	public static bool forceGet = false;


	public override string placeName {
			get {
					return Language.Get ("Mail", "PageName");
			}
	}

	/// <summary>
	/// The handlers are subscribed before waiting, so the first MAIL_GET response is already
	/// handled; the startup fetch runs with forceGet cleared, so it only fills the cache.
	/// </summary>
	IEnumerator Start()
	{
		GameClient.SubscribeEvent(GetMailsResponse, "MAIL_GET");
		GameClient.SubscribeEvent(DeleteGiftMailsResponse, "MAIL_GIFT_DELETE");
		
		while(!GameClient.IsAuthenticated)
			yield return null;
		
		forceGet = false;
		GetMail();
	}
	
	/// <summary>
	/// Removes the same handler pairs added in Start so the client no longer calls into this
	/// destroyed panel.
	/// </summary>
	void OnDestroy()
	{
		GameClient.UnsubscribeEvent(GetMailsResponse, "MAIL_GET");
		GameClient.UnsubscribeEvent(DeleteGiftMailsResponse, "MAIL_GIFT_DELETE");
	}

		protected override void PanelWillShow ()
		{
			// The lists are drawn right away from the cached Game.instance arrays; a forced fetch
			// redraws them again when its response arrives.
			defenseLogPanel.gameObject.SetActive(true);
			Game.instance.noticeNewMail = 0;

			UpdateDisplay();
			
			if(forceGet) {
				GetMail();
			}
		}
		protected override void PanelWillHide ()
		{
				
		}
		
		protected override void PanelDidShow ()
		{
			if(Game.instance.GetFlag ("mailTutorial") == null) {
				Tutorial.DoTutorialSeries("mail",3 );
				Game.instance.SetFlag("mailTutorial");
			}
			
		}

	/// <summary>
	/// Only a response carrying a heroInstance object has an effect: that object is parsed through
	/// its JSON text into a new HeroInstance and appended to Game.instance.heroes.
	/// </summary>
	private void DeleteGiftMailsResponse(GSData data)
	{
		if(data.ContainsKey("heroInstance"))
		{
			GSData heroJson = data.GetObject ("heroInstance");
			HeroInstance heroInstance = new HeroInstance();
			JSONNode json = SimpleJSON.JSON.Parse(heroJson.JSON);
			heroInstance.FromJSON(json);
			Game.instance.heroes.Add(heroInstance);
		}
	}

	/// <summary>
	/// Each response replaces all four cached arrays with new empty ones before sorting, so mails
	/// missing from the response disappear from the cache.
	/// </summary>
	private void GetMailsResponse(GSData data)
	{
		JSONNode json = SimpleJSON.JSON.Parse(data.JSON);
		JSONArray playerMails = json["playerMails"].AsArray;
		
		Game.instance.attackMails = new JSONArray();
		Game.instance.defenseMails = new JSONArray();
		Game.instance.inboxMails = new JSONArray();
		Game.instance.giftMails = new JSONArray();
		attackMails = Game.instance.attackMails;
		defenseMails = Game.instance.defenseMails;
		inboxMails = Game.instance.inboxMails;
		giftMails = Game.instance.giftMails;
		
		for(int i = 0; i < playerMails.Count; i++)
		{
			string category = playerMails[i]["category"].Value;
			JSONNode info = playerMails[i]["information"];
			// A combat mail goes to attack only when combatType is exactly "attack"; any other or
			// missing value goes to defense. Combat and text mails keep only their information
			// object, while gift mails keep the whole mail so UpdateDisplay can read its _id.
			// Other categories are dropped.
			if(category == "CombatMessage")
			{
				string combatType = info["combatType"].Value;
				if(combatType == "attack") 
				{
					attackMails.Add(info);
				}
				else 
				{
					defenseMails.Add(info);
				}
			}
			else if(category == "TextMessage")
			{
				inboxMails.Add(info);
			}
			else if(category == "GiftMessage")
			{
				giftMails.Add(playerMails[i]);
			}
		}
		
		// Redraws only for a forced fetch while the panel is visible (alpha not 0). Otherwise the
		// data waits in the cache until PanelWillShow draws it.
		if(forceGet && alpha != 0) {
			UpdateDisplay();
		}
		forceGet = false;
	}

	/// <summary>
	/// The three template widgets are hidden first because they are the sources that every list
	/// entry is instantiated from. Each tab then toggles its empty-state label and brings its
	/// widget pool in line with its mail array.
	/// </summary>
	private void UpdateDisplay()
	{
		widgetMailEntry.gameObject.SetActive(false);
		widgetInboxEntry.gameObject.SetActive(false);
		widgetGiftMailEntry.gameObject.SetActive(false);

		attackMails = Game.instance.attackMails;
		defenseMails = Game.instance.defenseMails;
		inboxMails = Game.instance.inboxMails;
		giftMails = Game.instance.giftMails;

		// An empty-state label is hidden both by deactivation and by zero scale, and shown again
		// with unit scale.
		if (defenseMails.Count > 0){
			noDefenseLabel.gameObject.SetActive(false);
			noDefenseLabel.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
		}
		else {
			noDefenseLabel.gameObject.SetActive(true);
			noDefenseLabel.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		if (attackMails.Count > 0){
			noAttackLabel.gameObject.SetActive(false);
			noAttackLabel.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
		}
		else {
			noAttackLabel.gameObject.SetActive(true);
			noAttackLabel.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		if (inboxMails.Count > 0){
			noInboxLabel.gameObject.SetActive(false);
			noInboxLabel.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
		}
		else {
			noInboxLabel.gameObject.SetActive(true);
			noInboxLabel.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		if (giftMails.Count > 0){
			noGiftLabel.gameObject.SetActive(false);
			noGiftLabel.transform.localScale = new Vector3(0.0f,0.0f,0.0f);
		}
		else {
			noGiftLabel.gameObject.SetActive(true);
			noGiftLabel.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}

		// j is shared by the fill and trim loops: after a fill loop it equals the mail count, and
		// the while loop that follows pops widgets from the end until the pool is that size. For
		// example, 5 widgets and 3 mails leave j at 3, and two widgets are destroyed.
		int j;
		for(j = 0; j < attackMails.Count; j++)
		{
			Widget_MailEntry e = null;
			if(attackWidgets.Count > j)
				e = attackWidgets[j];
			else
			{
				e = Instantiate(widgetMailEntry) as Widget_MailEntry;
				attackWidgets.Add(e);
			}
			
			e.gameObject.SetActive(true);
			e.gameObject.transform.parent = attackLogGrid.transform;
			// Rows start at y=120 and step down by 225: j=0 gives 120, j=1 gives -105 and j=2
			// gives -330. The grid is also flagged for repositioning at the end of UpdateDisplay.
			e.gameObject.transform.localPosition = new Vector3(0f, 120 - j * 225, 0f);
			e.gameObject.transform.localScale = Vector3.one;
			
			JSONNode mail = attackMails[j];
			// When the mail has an "NPC" entry, enemySecretary is passed as the enemy name as
			// well, and league, clan name and clan icon are passed as null.
			if(mail["NPC"] != null)
				e.SetInfo(mail["enemySecretary"], 				// enemyName
						mail["enemySecretary"],					// enemySecretary
						mail["enemyId"],						// enemyId
						null,									// enemyLeagueName
					  mail["timestamp"],						// timestamp
					  null,										// enemyClanName
					  null,										// enemyClanIcon
					  mail["heroes"].AsArray,					// heroes
					  mail["troops"].AsObject,					// troops
					  mail["troopsLevel"].AsObject,				// troopsLevel
					  mail["trophies"].AsInt,					// trophies
					  Mathf.FloorToInt(mail["gold"].AsFloat),		// gold
					  Mathf.FloorToInt(mail["elixir"].AsFloat),		// elixir
					  Mathf.FloorToInt(mail["darkElixir"].AsFloat),	// darkElixir
					  mail["victory"].AsBool,					// victory
					  mail["stars"].AsInt,						// stars
					  mail["damagePercent"].AsFloat,			// damagePercent
					  true										// attack
					  );
			else
				e.SetInfo(mail["enemyDisplayName"], 			// enemyName
						mail["enemySecretary"],					// enemySecretary
						  mail["enemyId"],						// enemyId
						  mail["enemyLeagueName"],				// enemyLeagueName
					  mail["timestamp"],						// timestamp
					  mail["enemyClanName"],					// enemyClanName
					  mail["enemyClanIcon"],					// enemyClanIcon
					  mail["heroes"].AsArray,					// heroes
					  mail["troops"].AsObject,					// troops
					  mail["troopsLevel"].AsObject,				// troopsLevel
					  mail["trophies"].AsInt,					// trophies
					  Mathf.FloorToInt(mail["gold"].AsFloat),		// gold
					  Mathf.FloorToInt(mail["elixir"].AsFloat),		// elixir
					  Mathf.FloorToInt(mail["darkElixir"].AsFloat),	// darkElixir
					  mail["victory"].AsBool,					// victory
					  mail["stars"].AsInt,						// stars
					  mail["damagePercent"].AsFloat,			// damagePercent
					  true										// attack
					  );
			
			// ToString gives the node's JSON text form rather than .Value, so a string id keeps
			// its quotes.
			e.battleId = mail["battleId"].ToString();
		}
		while(j < attackWidgets.Count) 
		{
			Widget_MailEntry toRemove = attackWidgets[attackWidgets.Count-1];
			attackWidgets.Remove(toRemove);
			Destroy(toRemove.gameObject);
		}
		
		for(j = 0; j < defenseMails.Count; j++)
		{
			Widget_MailEntry e = null;
			if(defenseWidgets.Count > j)
				e = defenseWidgets[j];
			else
			{
				e = Instantiate(widgetMailEntry) as Widget_MailEntry;
				defenseWidgets.Add(e);
			}
			
			e.gameObject.SetActive(true);
			e.gameObject.transform.parent = defenseLogGrid.transform;
			e.gameObject.transform.localPosition = new Vector3(0f, 120 - j * 225, 0f);
			e.gameObject.transform.localScale = Vector3.one;
			
			JSONNode mail = defenseMails[j];
			e.SetInfo(mail["enemyDisplayName"], 			// enemyName
					mail["enemySecretary"],					// enemySecretary
					mail["enemyId"],						// enemyId
					mail["enemyLeagueName"],				// enemyLeagueName
					  mail["timestamp"],						// timestamp
					  mail["enemyClanName"],					// enemyClanName
					  mail["enemyClanIcon"],					// enemyClanIcon
					  mail["heroes"].AsArray,					// heroes
					  mail["troops"].AsObject,					// troops
					  mail["troopsLevel"].AsObject,				// troopsLevel
					  mail["trophies"].AsInt,					// trophies
					  Mathf.FloorToInt(mail["gold"].AsFloat),		// gold
					  Mathf.FloorToInt(mail["elixir"].AsFloat),		// elixir
					  Mathf.FloorToInt(mail["darkElixir"].AsFloat),	// darkElixir
					  mail["victory"].AsBool,					// victory
					  mail["stars"].AsInt,						// stars
					  mail["damagePercent"].AsFloat,			// damagePercent
					  false										// attack
					  );
			e.battleId = mail["battleId"].ToString();
		}
		while(j < defenseWidgets.Count) 
		{
			Widget_MailEntry toRemove = defenseWidgets[defenseWidgets.Count-1];
			defenseWidgets.Remove(toRemove);
			Destroy(toRemove.gameObject);
		}
		
		for(j = 0; j < inboxMails.Count; j++)
		{
			Widget_InboxEntry e = null;
			if(inboxWidgets.Count > j)
				e = inboxWidgets[j];
			else
			{
				e = Instantiate(widgetInboxEntry) as Widget_InboxEntry;
				inboxWidgets.Add(e);
			}
			
			e.gameObject.SetActive(true);
			e.transform.parent = inboxLogGrid.transform;
			e.transform.localPosition = new Vector3(0f, 0f, 0f);
			e.transform.localScale = Vector3.one;
			
			JSONNode mail = inboxMails[j];
			e.SetInfo(mail["message"], mail["senderSecretary"], mail["timestamp"], mail["senderDisplayName"]);
			
			// Inbox rows are stacked by hand from the previous row's position set in this same
			// pass. The gap is 120 when the previous message label is at most 72 high, otherwise
			// its height plus 50. For example, a previous row at -120 with a 100-high label puts
			// this row at -270.
			Vector3 newPosition;
			if(j == 0)
				newPosition = Vector3.zero;
			else
			{
				float newY = inboxWidgets[j - 1].transform.localPosition.y;
				int height = inboxWidgets[j - 1].messageLabel.height;
				if(height <= 72) 
					newPosition = new Vector3(0, newY - 120f, 0);
				else
				{
					newPosition = new Vector3(0, newY - (height + 50f), 0);
				}
			}
			e.transform.localPosition = newPosition;
		}
		while(j < inboxWidgets.Count) 
		{
			Widget_InboxEntry toRemove = inboxWidgets[inboxWidgets.Count-1];
			inboxWidgets.Remove(toRemove);
			Destroy(toRemove.gameObject);
		}
		
		for(j = 0; j < giftMails.Count; j++)
		{
			Widget_GiftMailEntry e = null;
			// A pool slot that compares equal to null, as a destroyed Unity object does, is not
			// reused, and a new widget is appended instead.
			if(giftWidgets.Count > j && giftWidgets[j] != null)
				e = giftWidgets[j];
			else
			{
				e = Instantiate(widgetGiftMailEntry) as Widget_GiftMailEntry;
				giftWidgets.Add(e);
			}
			
			e.gameObject.SetActive(true);
			e.transform.parent = giftLogGrid.transform;
			e.transform.localPosition = new Vector3(0f, 0f, 0f);
			e.transform.localScale = Vector3.one;
			
		
			JSONNode info = giftMails[j]["information"];
			// The id comes from the full mail's _id.$oid, which is why gift mails are cached
			// whole; GetAllGifts sends this id back to the server.
			e.mailId = (string)giftMails[j]["_id"]["$oid"];
			e.giftShortCode = info["itemType"].Value;
			e.giftQuantity = info["quantity"].AsInt;
			e.isVirtualGoods = info["isVirtualGoods"].AsBool;
			e.SetInfo(info["message"], info["timestamp"]);
		}
		while(j < giftWidgets.Count) 
		{
			Widget_GiftMailEntry toRemove = giftWidgets[giftWidgets.Count-1];
			giftWidgets.Remove(toRemove);
			Destroy(toRemove.gameObject);
		}
		// inboxLogGrid is not flagged here, so inbox rows keep the positions computed above.
		UpdateGiftRemaining();
		attackLogGrid.repositionNow = true;
		defenseLogGrid.repositionNow = true;
		giftLogGrid.repositionNow = true;
	}

	/// <summary>
	/// Shows the remaining gift count followed by the counter suffix "個"; it does nothing when the
	/// label isn't assigned.
	/// </summary>
	public void UpdateGiftRemaining()
	{
		if(presentsRemaining != null)
		{
			presentsRemaining.text = giftWidgets.Count.ToString("0") + "個";
		}
	}
	
	public void CurrentClanTabChange(UIToggle button)
	{
		// A toggle switching off also calls this method, so it returns at once and only the newly
		// selected tab acts.
		if (!button.value)
			return;
	
		// All highlight sprites are cleared, then only the chosen tab's sprite is lit. The tab
		// panels are switched by alpha, so unselected panels stay active but transparent. A toggle
		// matching none of the four leaves every highlight cleared.
		defensePanelActive.alpha = 0;
		attackPanelActive.alpha = 0;
		inboxPanelActive.alpha = 0;
		presentPanelActive.alpha = 0;
		
		if (button == btn_DefenseLog)
		{
			defensePanelActive.alpha = 1;
			defenseLogPanel.gameObject.SetActive(true);
			defenseLogPanel.alpha = 1;
			attackLogPanel.alpha = 0;
			inboxLogPanel.alpha = 0;
			presentLogPanel.alpha = 0;
		}
		else if(button == btn_AttackLog)
		{
			attackPanelActive.alpha = 1;
			attackLogPanel.gameObject.SetActive(true);
			defenseLogPanel.alpha = 0;
			attackLogPanel.alpha = 1;
			inboxLogPanel.alpha = 0;
			presentLogPanel.alpha = 0;
		}
		else if(button == btn_InboxLog)
		{
			inboxPanelActive.alpha = 1;
			inboxLogPanel.gameObject.SetActive(true);
			defenseLogPanel.alpha = 0;
			attackLogPanel.alpha = 0;
			inboxLogPanel.alpha = 1;
			presentLogPanel.alpha = 0;
		}
		else if(button == btn_PresentLog)
		{
			presentPanelActive.alpha = 1;
			presentLogPanel.gameObject.SetActive(true);
			defenseLogPanel.alpha = 0;
			attackLogPanel.alpha = 0;
			inboxLogPanel.alpha = 0;
			presentLogPanel.alpha = 1;
		}
	}
	
	/// <summary>
	/// Gathers the gift entries under the grid and builds one {"mailId": id} object per entry. Each
	/// entry is removed from the pool and destroyed before the server replies, and the array is
	/// sent as JSON text under "giftArray". The cached Game.instance.giftMails array is left
	/// unchanged.
	/// </summary>
	public void GetAllGifts()
	{
		JSONArray ids= new JSONArray();
		Widget_GiftMailEntry[] widgets = giftLogGrid.GetComponentsInChildren<Widget_GiftMailEntry>();
		
		foreach(Widget_GiftMailEntry w in widgets)
		{
			JSONClass obj = new JSONClass();
			obj.Add("mailId", new JSONData(w.mailId));
			giftWidgets.Remove(w);
			ids.Add(obj);
			Destroy(w.gameObject);
		}
		UpdateGiftRemaining();
		
		GuiController.instance.mailPanel.giftLogGrid.repositionNow = true;
		
		GSRequestData eventData = new GSRequestData();
		eventData.AddString("giftArray", ids.ToString());
		GameClient.SendEventRequest("MAIL_GIFT_DELETE", "EVENT_DATA", eventData, true);
	}
			
	/// <summary>
	/// Only sends the request; the reply arrives in GetMailsResponse through the MAIL_GET
	/// subscription.
	/// </summary>
	public void GetMail()
	{
		GameClient.SendEventRequest("MAIL_GET");
	}
}
