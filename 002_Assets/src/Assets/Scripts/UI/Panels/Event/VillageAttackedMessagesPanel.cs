/*
 * Lists new defense mails in a panel and shows the signed total trophy change with a secretary
 * voice line. Start waits in 0.1 second steps until the GUI panel stack has a panel. It then
 * clones the template entry into the grid for each mail and adds up each mail's trophies. It
 * clears Game.instance.newDefenseMails so those mails are not listed again. UpdateDisplay and Show
 * run only when at least one mail arrived. If the event panel is fully visible at that moment,
 * this panel hides again and sets the event panel's flag to show it after a pop.
 */
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using SimpleJSON;

public class VillageAttackedMessagesPanel : PanelController
{	
	[SerializeField] private SpriteRenderer secretary;
	/// <summary>
	/// Sum of the trophies value of every mail added in Start; the sign of this sum picks the label
	/// prefix and the voice line.
	/// </summary>
	private float trophiesResult;

	[SerializeField]
	private UILabel trophiesResultLabel;
	[SerializeField]
	private Widget_AttackedMessageEntry rootEntry;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UIGrid entryGrid;	
	
	public void UpdateDisplay()
	{
		entryGrid.repositionNow = true;
		var secretaryInstance = Game.instance.GetHeroLeader(LeaderType.Secretary);
		secretary.sprite = secretaryInstance.definition.LoadMainSprite();

		// Zero counts as a gain and shows "+0"; the "0" format rounds, so a total of -2.6 shows as
		// "-3".
		if( trophiesResult >= 0)
		{
			trophiesResultLabel.text = "+"+ Mathf.Abs(trophiesResult).ToString("0");
			secretaryInstance.definition.PlayVoice (5);
		}
		else
		{
			trophiesResultLabel.text = "-"+ Mathf.Abs(trophiesResult).ToString("0");
			secretaryInstance.definition.PlayVoice (6);
		}

	}
	
	private IEnumerator Start()
	{
		while (GuiController.instance.panelStack.Count == 0) {
			yield return new WaitForSeconds (0.1f);
		}

		JSONArray newMails = Game.instance.newDefenseMails;
		for( var i = 0; i < newMails.Count; i++ )
		{
			JSONNode mail = newMails[i];
			Widget_AttackedMessageEntry newEntry = Instantiate(rootEntry) as Widget_AttackedMessageEntry;
			newEntry.gameObject.SetActive(true);
			newEntry.transform.parent = entryGrid.transform;
			newEntry.transform.localPosition = Vector3.zero;
			newEntry.transform.localScale = Vector3.one;
			newEntry.leagueIconName = mail ["enemyLeagueName"].Value;
			newEntry.SetInfo (mail ["enemyDisplayName"].Value, string.Empty, mail ["timestamp"].Value);
			// Increment trophies
			trophiesResult += mail ["trophies"].AsFloat;
		}
		Game.instance.newDefenseMails = new JSONArray();
		if (newMails.Count > 0) {
			UpdateDisplay();
			Show();
		}
		if (GuiController.instance.eventPanel.gameObject.activeSelf && GuiController.instance.eventPanel.alpha == 1f && newMails.Count > 0) {
			Hide ();
			GuiController.instance.eventPanel.showAttackedMessageAfterPop = true;
		}
	}
	
	public void HidePanel()
	{
		Hide();
	}
	
	public void GoToDefenseMails()
	{
		Hide();
		GuiController.instance.PushHomePanel(GuiController.instance.mailPanel);
	}
}
