// A hero of the zukan (catalogue): its icon, number and rank; a collected one opens its details when tapped.
using UnityEngine;

public class Widget_ZukanEntry : MonoBehaviour {
	public UILabel kinomusuNumber;
	public UILabel rankLabel;
	public UI2DSprite icon;
	public UIButton activeButton;
	public UIButton inactiveButton;
	public HeroDetailsPanel detailsPanel;

	private string idString;

	public void SetInfo(string rankId, string characterId)
	{
		idString = characterId;
		rankLabel.text = rankId;
		icon.sprite2D = CharacterDatabase.instance.GetCharacter(characterId).LoadIconSprite();
	}

	void OnClick()
	{
		if (activeButton.gameObject.activeSelf)
		{
			detailsPanel.SetInfo(idString);
			GuiController.instance.PushPanelOnTop(detailsPanel);
		}
	}
}
