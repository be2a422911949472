/*
 * Fills one reward row from a JSON item node: the item field picks the localized name, the amount
 * label that shows the quantity, and the icon sprite.
 */
using UnityEngine;

public class RewardSubEntry : MonoBehaviour {

	[SerializeField]
	UILabel lb_Gold;
	
	[SerializeField]
	UILabel lb_Elixir;
	
	[SerializeField]
	UILabel lb_DarkElixir;
	
	[SerializeField]
	UILabel lb_Other;
	
	[SerializeField]
	UILabel lb_Name;
	
	[SerializeField]
	UISprite spr_Icon;
	
	public void SetInfo(SimpleJSON.JSONNode itemInfo)
	{
		// All amount labels are hidden first, so a row that is filled again shows only the label
		// for its current item.
		lb_Gold.gameObject.SetActive(false);
		lb_Elixir.gameObject.SetActive(false);
		lb_DarkElixir.gameObject.SetActive(false);
		lb_Other.gameObject.SetActive(false);
        // Matching is case sensitive; the resource and gem items accept both a capitalized and a
        // lower-case spelling, and the other items accept only the exact string listed.
        switch (itemInfo["item"].Value)
        {

            case "Gold":
			case "gold":
				lb_Name.text = Language.Get("gold" , "ItemName");
                lb_Gold.text = itemInfo["quantity"].AsInt.ToString();
				lb_Gold.gameObject.SetActive(true);
				spr_Icon.spriteName = "mark_kinka_32";
                break;
            case "Elixir":
			case "elixir":
				lb_Name.text = Language.Get("elixir" , "ItemName");
                lb_Elixir.text = itemInfo["quantity"].AsInt.ToString();
				lb_Elixir.gameObject.SetActive(true);
				spr_Icon.spriteName = "mark_kinokosui_32";
                break;
            case "DarkElixir":
			case "darkElixir":
				lb_Name.text = Language.Get("darkElixir" , "ItemName");
                lb_DarkElixir.text = itemInfo["quantity"].AsInt.ToString();
				lb_DarkElixir.gameObject.SetActive(true);
				spr_Icon.spriteName = "mark_nectar_32";
                break;
            case "Gems":
			case "gems":
				lb_Name.text = Language.Get("gems" , "ItemName");
                // Gems, potions, tickets and heroes all share the generic lb_Other label.
                lb_Other.text = itemInfo["quantity"].AsInt.ToString();
				lb_Other.gameObject.SetActive(true);
				spr_Icon.spriteName = "mark_jem_32";
                break;
            case "hero_restore_potion":
				lb_Name.text = Language.Get("hero_restore_potion" , "ItemName");
			    lb_Other.text = itemInfo["quantity"].AsInt.ToString();
				lb_Other.gameObject.SetActive(true);
				spr_Icon.spriteName = "mark_heal_32";
                break;
			case "Gacha_Premium_Ticket":
				lb_Name.text = Language.Get("premium_ticket" , "ItemName");
			    lb_Other.text = itemInfo["quantity"].AsInt.ToString();
				lb_Other.gameObject.SetActive(true);
				spr_Icon.spriteName = "mark_ticket_32";
                break;
			case "hero":
				// Heroes are looked up by the id field, and the name joins the character's rank
				// idString, a fixed text and the character's name.
				CharacterDefinition heroCharacter =  CharacterDatabase.instance.GetCharacter(itemInfo["id"].Value);
				if (heroCharacter != null)
				{
					lb_Name.text = heroCharacter.rank.idString + "キノ娘　" + heroCharacter.name;
				    lb_Other.text = itemInfo["quantity"].AsInt.ToString();
					lb_Other.gameObject.SetActive(true);
					spr_Icon.spriteName = "mark_kinomusu_32";
				}
				else
				{
					// An unknown hero id only logs an error, so the name and icon keep their
					// earlier values and all amount labels stay hidden.
					Debug.LogError("Can't find hero with id: {" +itemInfo["id"].Value+"}");
				}
                break;
            // An unrecognized item type logs an error, clears the name and uses the same icon as
            // the hero case.
            default:
                Debug.LogError("Error: Unknown Type " + itemInfo["item"].Value);
                lb_Name.text = string.Empty;
                spr_Icon.spriteName = "mark_kinomusu_32";
                break;
        }
    }
}
