/*
 * Shows a price as a label and a currency icon. For in-app purchases the label gets a yen prefix
 * and is never tinted. For resource costs the label can turn red when the player holds less than
 * the price. Awake stores the label's starting colour so a red tint can be undone.
 */
using UnityEngine;

public class CostView : MonoBehaviour {
	[SerializeField]
	private UISprite currencyIcon;
	[SerializeField]
	private UILabel costLabel;

	public bool applyRed = false;
	public bool outline=true;

	private Color normalColor = Color.white;

	/// <summary>
	/// Runs before any SetCost call, so normalColor holds the colour set in the editor rather than
	/// a tint.
	/// </summary>
	void Awake () {
		if (costLabel != null) {
			normalColor = costLabel.color;
		}
	}

	public void SetCost(string costString) {
		if (costLabel!=null) {
			costLabel.text=costString;
		}
	}

	/// <summary>
	/// Values are rounded to whole numbers for display, for example 1234.6 shows as "1235". A
	/// ResourceType outside the four handled cases leaves the icon's sprite name as it was.
	/// </summary>
	public void SetCost(ResourceType type, float value, bool isIAP=false) {
		if (isIAP) {
			if (costLabel != null) {
				costLabel.text = "¥" + value.ToString("0");
			}
			
			if (currencyIcon != null) {
				// The outline flag picks the "_s" variant of each icon name. The non-IAP branch
				// below uses the same mapping.
				if (outline) {
					switch (type) {
					case ResourceType.Gold:
						{
							currencyIcon.spriteName = "mark_kinka_32_s";
							break;
						}
					case ResourceType.Elixir:
						{
							currencyIcon.spriteName = "mark_kinokosui_32_s";
							break;
						}
					case ResourceType.DarkElixir:
						{
							currencyIcon.spriteName = "mark_nectar_32_s";
							break;
						}
					case ResourceType.Gems:
						{
							currencyIcon.spriteName = "mark_jem_32_s";
							break;
						}
					}
				} else {
					switch(type) {
					case ResourceType.Gold: {
						currencyIcon.spriteName="mark_kinka_32";
						break;
					}
					case ResourceType.Elixir: {
						currencyIcon.spriteName="mark_kinokosui_32";
						break;
					}
					case ResourceType.DarkElixir: {
						currencyIcon.spriteName="mark_nectar_32";
						break;
					}
					case ResourceType.Gems: {
						currencyIcon.spriteName="mark_jem_32";
						break;
					}
					}
				}
			}
		}
		else {
			if (costLabel!=null) {
				costLabel.text=value.ToString("0");
				
				// Checks the price against the player's current stock of that resource: a price of
				// 500 with 300 held gives the red tint, and 300 or more held restores normalColor.
				if (applyRed) {
					
					if (value>Game.instance.GetResource(type)) {
						costLabel.color=GameConfig.akaMojiTint;
					}
					else {
						costLabel.color=normalColor;
					}
				}
				
			}
			
			
			if (currencyIcon!=null) {
				if (outline) {
					switch(type) {
					case ResourceType.Gold: {
						currencyIcon.spriteName="mark_kinka_32_s";
						break;
					}
					case ResourceType.Elixir: {
						currencyIcon.spriteName="mark_kinokosui_32_s";
						break;
					}
					case ResourceType.DarkElixir: {
						currencyIcon.spriteName="mark_nectar_32_s";
						break;
					}
					case ResourceType.Gems: {
						currencyIcon.spriteName="mark_jem_32_s";
						break;
					}
					}
				}
				else {
					switch(type) {
					case ResourceType.Gold: {
						currencyIcon.spriteName="mark_kinka_32";
						break;
					}
					case ResourceType.Elixir: {
						currencyIcon.spriteName="mark_kinokosui_32";
						break;
					}
					case ResourceType.DarkElixir: {
						currencyIcon.spriteName="mark_nectar_32";
						break;
					}
					case ResourceType.Gems: {
						currencyIcon.spriteName="mark_jem_32";
						break;
					}
					}
				}
			}
		}

		// Marks the icon dirty so a changed sprite name is redrawn.
		if (currencyIcon!=null) {
			
			currencyIcon.SetDirty();
		}
	}
}
