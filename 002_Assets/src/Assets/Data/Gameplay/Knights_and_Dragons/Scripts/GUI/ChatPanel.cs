// The clan chat in the clan screen: the clan's messages (lines and hero requests), sending a line, and donating one of the
// player's heroes to a member who asked. Server events: CLAN_GET_MESSAGES and CLAN_SEND_MESSAGE answer the messages;
// CLAN_DONATE_HERO; a CLAN_NEW_MESSAGE push counts as unread while the clan screen is closed.
using GameSparks.Core;
using SimpleJSON;
using UnityEngine;

public class ChatPanel : MonoBehaviour
{
	public UIGrid messageGrid;
	public Widget_ChatMessage messageEntry;
	public UIInput messageInput;
	public GameObject donatePopup;
	public UIGrid donateGrid;
	public Widget_DonateHeroEntry donateEntry;

	/// <summary>
	/// Cleared by ShowDonate and read by Donate, which sends nothing while it is still empty.
	/// </summary>
	[HideInInspector]
	public string selectedHeroUniqueId = string.Empty;
	/// <summary>
	/// The requester picked by a message's donate button; it holds until the next ShowDonate
	/// replaces it.
	/// </summary>
	private string donateToPlayerId = string.Empty;

	void Awake()
	{
		// Fetching and sending both get back the full message list, so one handler rebuilds the
		// grid for either reply.
		GameClient.SubscribeEvent(MessagesResponse, "CLAN_GET_MESSAGES");
		GameClient.SubscribeEvent(MessagesResponse, "CLAN_SEND_MESSAGE");
		GameClient.SubscribeEvent(NewMessage, "CLAN_NEW_MESSAGE");
		EventDelegate.Add(messageInput.onSubmit, Send);
	}

	void OnDestroy()
	{
		GameClient.UnsubscribeEvent(MessagesResponse, "CLAN_GET_MESSAGES");
		GameClient.UnsubscribeEvent(MessagesResponse, "CLAN_SEND_MESSAGE");
		GameClient.UnsubscribeEvent(NewMessage, "CLAN_NEW_MESSAGE");
	}

	public void GetMessages()
	{
		// A fetch resets the unread count and closes any open donate popup before the list is
		// reloaded.
		Game.instance.noticeNewChat = 0;
		donatePopup.SetActive(false);
		GameClient.SendEventRequest("CLAN_GET_MESSAGES");
	}

	private void NewMessage(GSData data)
	{
		// The clan panel's alpha decides: above zero (shown or still fading), the list is fetched
		// again at once. Otherwise the push only adds to the unread count, so three pushes while
		// the panel is closed give 3. The push's own data is not read.
		if (GuiController.instance.clanPanel.alpha > 0f)
			GetMessages();
		else
			Game.instance.noticeNewChat++;
	}

	private void MessagesResponse(GSData data)
	{
		// Reads the reply's "messages" array, empties the grid and adds one entry per message in
		// array order, then repositions the grid.
		JSONArray messages = JSON.Parse(data.JSON)["messages"].AsArray;
		ClanPanel.ClearEntries<Widget_ChatMessage>(messageGrid.transform);
		for (int i = 0; i < messages.Count; i++)
		{
			JSONNode message = messages[i];
			Widget_ChatMessage entry = ClanPanel.AddEntry(messageEntry, messageGrid.transform);
			entry.playerId = message["playerId"].Value;
			entry.SetInfo(message["message"].Value, message["secretary"].Value, message["timestamp"].Value, message["type"].Value, message["displayName"].Value);
			// The lambda captures this iteration's entry, so each donate button opens the popup
			// for the player of its own message.
			EventDelegate.Add(entry.btn_Donate.onClick, () => ShowDonate(entry.playerId));
		}
		messageGrid.Reposition();
	}

	public void Send()
	{
		// Empty input sends nothing. Otherwise the input is cleared as soon as the request is
		// sent, without waiting for the reply that refreshes the list.
		if (string.IsNullOrEmpty(messageInput.value))
			return;
		GSRequestData data = new GSRequestData();
		data.AddString("type", "chat");
		data.AddString("message", messageInput.value);
		GameClient.SendEventRequest("CLAN_SEND_MESSAGE", "EVENT_DATA", data, false);
		messageInput.value = string.Empty;
	}

	public void ShowDonate(string playerId)
	{
		donateToPlayerId = playerId;
		selectedHeroUniqueId = string.Empty;
		ClanPanel.ClearEntries<Widget_DonateHeroEntry>(donateGrid.transform);
		// Lists every hero the player has except those received by donation. Heroes still reviving
		// are listed but show the lock overlay, and no entry starts selected.
		foreach (HeroInstance hero in Game.instance.heroes)
		{
			if (hero.isFromDonate)
				continue;
			Widget_DonateHeroEntry entry = ClanPanel.AddEntry(donateEntry, donateGrid.transform);
			entry.SetInfo(hero.uniqueId.ToString(), hero.level, hero.characterId);
			entry.locked.SetActive(hero.timeTillRevive > 0);
			entry.select.SetActive(false);
			UIEventListener.Get(entry.gameObject).onClick = (go) => entry.DonateEntryOnclick();
		}
		donateGrid.Reposition();
		donatePopup.SetActive(true);
	}

	public void Donate()
	{
		if (string.IsNullOrEmpty(selectedHeroUniqueId))
			return;
		GSRequestData data = new GSRequestData();
		data.AddString("playerId", donateToPlayerId);
		data.AddString("uniqueId", selectedHeroUniqueId);
		GameClient.SendEventRequest("CLAN_DONATE_HERO", "EVENT_DATA", data, true);
		// The popup closes as soon as the request is sent; nothing here waits for the server's
		// answer.
		donatePopup.SetActive(false);
	}

	public void CloseDonate()
	{
		donatePopup.SetActive(false);
	}
}
