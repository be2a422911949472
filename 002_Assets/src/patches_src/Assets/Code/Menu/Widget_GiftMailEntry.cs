// A gift mail in the mail panel's present tab: what it gives, its message and age; a tap takes the gift (MAIL_GIFT_DELETE).
using System;
using GameSparks.Core;
using SimpleJSON;
using UnityEngine;

public class Widget_GiftMailEntry : MonoBehaviour {
	public UILabel messageLabel;
	public UILabel timeLabel;
	public UILabel giftLabel;

	[HideInInspector] public string mailId = string.Empty;
	[HideInInspector] public string giftShortCode = string.Empty;
	[HideInInspector] public int giftQuantity;
	[HideInInspector] public bool isVirtualGoods;

	public void SetInfo(string message, string timeStamp)
	{
		// When the stamp does not parse, the time label keeps whatever text it had.
		DateTime time;
		if (DateTime.TryParse(timeStamp, out time))
		{
			// The age goes to GameConfig.FormatDate in seconds: a mail stamped 90 seconds ago
			// passes 90.
			timeLabel.text = GameConfig.FormatDate((float)(DateTime.Now - time).TotalSeconds);
		}
		messageLabel.text = message;
		// giftShortCode and giftQuantity must be set before this call, as the gift line is built
		// from them.
		giftLabel.text = Language.Get(giftShortCode, "ItemName") + " x" + giftQuantity;
	}

	void OnClick()
	{
		// The request's giftArray is a JSON array holding one object with this mail's mailId, sent
		// as a string.
		JSONArray ids = new JSONArray();
		JSONClass obj = new JSONClass();
		obj.Add("mailId", new JSONData(mailId));
		ids.Add(obj);
		GSRequestData eventData = new GSRequestData();
		eventData.AddString("giftArray", ids.ToString());
		GameClient.SendEventRequest("MAIL_GIFT_DELETE", "EVENT_DATA", eventData, true);

		MailPanel mailPanel = GuiController.instance.mailPanel;
		// The entry leaves the panel's list before UpdateGiftRemaining, so the count no longer
		// includes it.
		mailPanel.giftWidgets.Remove(this);
		mailPanel.UpdateGiftRemaining();
		mailPanel.giftLogGrid.repositionNow = true;
		MailPanel.forceGet = true;
		Destroy(gameObject);
	}
}
