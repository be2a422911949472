// A reward row of a ranking event: the points (or the ranks) it is for and one line per item given; its background grows with the items.
using SimpleJSON;
using UnityEngine;

public class Widget_RankingRewardEntry : MonoBehaviour {
	public UILabel titleLabel;
	public UISprite background;
	public GameObject clearObject;
	public UIGrid itemGrid;
	public RewardSubEntry itemEntry;
	public int headerHeight = 60;

	public void SetInfo(string title, JSONArray items, bool isRank)
	{
		titleLabel.text = isRank ? title : title + "pt";
		for (int i = 0; i < items.Count; i++)
		{
			RewardSubEntry item = Instantiate(itemEntry) as RewardSubEntry;
			item.gameObject.SetActive(true);
			item.transform.parent = itemGrid.transform;
			item.transform.localScale = Vector3.one;
			item.SetInfo(items[i]);
		}
		itemGrid.Reposition();
		background.height = headerHeight + items.Count * (int)itemGrid.cellHeight;
	}
}
