/*
 * Shows one hero that can be donated in chat. A click marks it as the only selected entry in the
 * chat panel's donate grid and stores its unique id as the panel's selection.
 */
using UnityEngine;

public class Widget_DonateHeroEntry : MonoBehaviour {

	[HideInInspector]
	public string heroIdString = string.Empty;
	[HideInInspector]
	public string heroUniqueId = string.Empty;
	public UI2DSprite heroImage;
	public GameObject locked;
	public GameObject select;

	public UILabel level;
	public GameObject[] stars;

	// Use this for initialization
	void Start () {
	
	}

	public void SetInfo(string uniqueId, int Level, string idString = "")
	{
		CharacterDefinition heroImageSprite = CharacterDatabase.instance.GetCharacter (idString);
		heroImage.sprite2D = heroImageSprite.LoadIconSprite ();
		heroIdString = idString;
		heroUniqueId = uniqueId;
		level.text = "Lv." + Level;
		// Stars by rank: R 1, SR 2, SSR 3. N and other ranks leave the stars as they were.
		switch (heroImageSprite.rankId) {
		case "R":
			ShowStars(1);
			break;
		case "SR":
			ShowStars(2);
			break;
		case "SSR":
			ShowStars(3);
			break;
		}

	}
	private void ShowStars(int number)
	{
		for (int i = 0; i < stars.Length; i++) 
		{
			if (i < number) {
				stars [i].SetActive (true);
			} else {
				stars [i].SetActive (false);
			}
		}
	}
	public void DonateEntryOnclick()
	{
		// An active locked overlay makes the entry ignore clicks.
		if (locked.activeSelf)
			return;

		// With no ChatPanel in the scene, nothing changes, not even this entry's own marker.
		ChatPanel chatInstance = FindObjectOfType<ChatPanel>();

		if (chatInstance != null) {
			Widget_DonateHeroEntry[] donateHero = chatInstance.donateGrid.GetComponentsInChildren<Widget_DonateHeroEntry>();
			foreach (Widget_DonateHeroEntry hero in donateHero)
			{
				hero.select.SetActive(false);
			}
			select.SetActive(true);
			chatInstance.selectedHeroUniqueId = heroUniqueId;
			Debug.Log ("Selected hero: " + chatInstance.selectedHeroUniqueId);
		}
	}
}
