/*
 * One clan list row filled by UpdateJSON, which also keeps the node and the clan id for later use.
 */
using UnityEngine;

public class WidgetClanListItem : MonoBehaviour {
	public SimpleJSON.JSONNode clanJson;
	public string clanId;
	public UILabel clanName;
	public UILabel frontInformationLabel;
	public UILabel totalTrophiesLabel;
	public UILabel memberLabel;
	public UISprite clanIcon;
	public void UpdateJSON(SimpleJSON.JSONNode node)
	{
		clanJson = node;
		clanName.text = node["clanName"].Value;
		// clanId is read from the teamId field.
		clanId = node["teamId"].Value;
		clanIcon.spriteName = node["clanIconSpriteName"];
		// Clan type, war frequency and atmosphere are stacked on three lines.
		frontInformationLabel.text = node["clanType"]+"\n"+node["warFrequency"]+"\n"+node["atmosphere"];
		totalTrophiesLabel.text = node["totalTrophy"];
		// Members appear as the total count followed by a fixed /50.
		memberLabel.text = node["totalMembers"]+"/50";
	}
}
