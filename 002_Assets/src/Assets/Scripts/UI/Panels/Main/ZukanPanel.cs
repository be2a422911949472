/*
 * Shows the collection grid by sending HERO_COLLECTION_GET through the game client and rebuilding
 * the entries when the response arrives. The handler is subscribed in Start and removed in
 * OnDestroy, and a request goes out in Start and after each show. The handler reuses existing
 * entry widgets in order, clones the template for any extra ones and destroys leftovers. It marks
 * each entry active or inactive by whether its idString is a key of the player's collection. It
 * then resets the scroll position and fades the list in.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;

using UnityEngine;
using SimpleJSON;


public class ZukanPanel : AnimatedPanel
{
	private const float verticalOffset = 150f;
	private const float horizontalOffset = 111f;

	public GameObject widget_ZukanEntry;
	public UILabel numberCollected;
	
	public UIGrid zukanGrid;
	public UIPanel scrollView;
	public UIScrollBar scrollBar;

	[SerializeField]
	TweenAlpha scrollViewTween;

	[SerializeField]
	GameObject contents;
	
	public override string placeName	{
		get { return Language.Get("Zukan", "PageName"); }
	}
		
	// Use this for initialization
	void Start ()
	{
		GameClient.SubscribeEvent(GetCharacterCollectionResponse, "HERO_COLLECTION_GET");

		UpdateDisplay();
	}

	void OnDestroy()
	{
		GameClient.UnsubscribeEvent(GetCharacterCollectionResponse, "HERO_COLLECTION_GET");
	}

	protected override void PanelWillShow()
	{
		scrollView.alpha = 0f;
		scrollBar.value = 0f;
	}
	
	protected override void PanelDidShow()
	{
		UpdateDisplay();

		if( Game.instance.GetFlag("zukanTutorial") == null )
		{
			Tutorial.DoTutorialSeries("zukan", 1);
			Game.instance.SetFlag("zukanTutorial");
		}
	}
	
	void GetCharacterCollectionResponse(GSData data)
	{
		// Responses that arrive while the panel object is inactive are ignored.
		if (!gameObject.activeSelf) {
			return;
		}

		scrollView.transform.localPosition = new Vector3 (0.0f, -41.0f, 0.0f);
		scrollView.clipOffset = new Vector2 (0.0f, -49.0f);

		Widget_ZukanEntry[] children = zukanGrid.GetComponentsInChildren<Widget_ZukanEntry>();

		var response = JSON.Parse(data.JSON);
		var masterArray = response["characterArray"].AsArray;
		var collection = response["PlayerCharacterCollection"].AsObject;

		// After a fixed prefix this shows the owned count over the master list size, for example
		// 12/40 for 12 collection keys and 40 characters.
		numberCollected.text = "キノ娘\u3000" + collection.dict.Keys.Count + "/" + masterArray.Count;

		int num = 0;
		for (var i = 0; i < masterArray.Count; i++)
		{
			Widget_ZukanEntry entry = null;
			if( num<children.Length )
			{
				entry = children[num];
				num++;
			}
			else
			{
				GameObject newWidget = Instantiate(widget_ZukanEntry) as GameObject;
				newWidget.SetActive(true);
				newWidget.transform.parent = zukanGrid.transform;
				newWidget.transform.localScale = Vector3.one;
				entry = newWidget.GetComponent<Widget_ZukanEntry>();
			}
			entry.name = Language.Get(masterArray[i]["idString"], "KinomusuNumber");
			entry.SetInfo(masterArray[i]["rankId"], masterArray[i]["idString"]);
			entry.kinomusuNumber.text = "No. " + entry.name;

			if (collection.dict.ContainsKey(masterArray[i]["idString"].Value))
			{
				entry.activeButton.gameObject.SetActive(true);
				entry.inactiveButton.gameObject.SetActive(false);
			}
			else
			{
				entry.activeButton.gameObject.SetActive(false);
				entry.inactiveButton.gameObject.SetActive(true);
			}

		}
		// num counts the reused children, and any beyond it are destroyed: with 50 existing
		// entries and 40 characters, 10 are removed.
		for (int i = num; i < children.Length; i++)
		{
			Destroy(children[i].gameObject);
		}

		zukanGrid.repositionNow = true;
		scrollView.transform.localPosition = new Vector3(0.0f, -41.0f, 0.0f);
		scrollView.clipOffset = new Vector2(0.0f, -49.0f);
		scrollViewTween.ResetToBeginning();
		scrollViewTween.PlayForward();
	}
	
	public void UpdateDisplay()
	{
		contents.SetActive (true);
		GameClient.SendEventRequest("HERO_COLLECTION_GET");
	}
}
