/*
 * Shows one ranking row and opens its shared popup menu below the row, recording the row's player
 * as the ranking panel's selection.
 */
using UnityEngine;

public class Widget_RankEntry : MonoBehaviour
{
    public UILabel rankLabel;
    public UILabel displayNameLabel;
    public UILabel clanNameLabel;
    public UILabel trophyCountLabel;
    public Transform menu;
    public GameObject popUp;
    [HideInInspector]
    public string playerId = string.Empty;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetInfo(string displayName, string clanName, string trophyCount, int rankIndex = -1)
    {
        displayNameLabel.text = displayName;
        clanNameLabel.text = clanName;
        trophyCountLabel.text = trophyCount;

        if (rankLabel)
        {
            // A negative rank, the default -1, shows "--". Rank 5 shows "5.".
            if (rankIndex < 0)
            {
                rankLabel.text = "--";
            }
            else
            {
                rankLabel.text = rankIndex.ToString() + ".";
            }
        }
    }

    public void PopUpWillShow()
    {
        // The popup is first placed at the menu's world position and then moved 95 local units
        // down. The row's playerId is stored on the ranking panel for the popup's actions.
        popUp.gameObject.SetActive(true);
        popUp.transform.position = menu.position;
        popUp.transform.localPosition += Vector3.down * 95;
        GuiController.instance.rankingPanel.selectedPlayerId = playerId;
    }
}
