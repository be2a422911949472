/*
 * Holds references to a clan info panel's labels, icon, join button, grid and scroll view; Start
 * is empty.
 */
using UnityEngine;

public class WidgetClanJoinInfo : MonoBehaviour {
	public UILabel clanName;
	public UISprite clanIcon;
	public UILabel clanDescription;
	public UILabel clanInformation;
	public GameObject btn_Join;
	public Transform grid;
	public GameObject scrollView;
	void Start () {
	
	}
}
