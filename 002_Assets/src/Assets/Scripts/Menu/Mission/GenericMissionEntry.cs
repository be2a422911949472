/*
 * Shows one mission row with its texts, progress, level markers and either a progress view or a
 * claim view. GetAward grants experience based on the level stored by the last SetInfo call. It
 * reports that gain to the server as an event and then asks the mission panel to claim the
 * achievement by its shortCode. So SetInfo must run before GetAward.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;

public class Widget_MissionEntry : MonoBehaviour
{

    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UILabel progressLabel;
    public UILabel expLabel;
    public UILabel gemsLabel;
    public UIProgressBar progress;
    public GameObject[] activeLevel;
    int _level;
    public GameObject progressContents;
    public GameObject rewardContents;
    public string shortCode = string.Empty;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// The reward grows with the stored level: 1 gives 100, 2 gives 200 and 3 gives 500. Any other
    /// level adds 0 but still sends the event and the claim. The value is added to experience even
    /// though the variable is named awardCoins.
    /// </summary>
    public void GetAward()
    {
        int awardCoins = 0;
        switch (_level)
        {
            case 1: awardCoins = 100; break;
            case 2: awardCoins = 200; break;
            case 3: awardCoins = 500; break;
        }
        Game.instance.exp += awardCoins;
        GSRequestData data = new GSRequestData();
        data.AddNumber("expValue", awardCoins);
        // The local exp value is raised first and the same amount is then sent in a
        // PLAYER_GAIN_EXP event under the key expValue.
        GameClient.SendEventRequest("PLAYER_GAIN_EXP", "EVENT_DATA", data, false);

        GuiController.instance.missionPanel.GetAchievementReward(shortCode);
    }

    public void SetInfo(string name, string description, string progressText, float progressValue, int level, bool canGet)
    {
        if (nameLabel)
        {
            nameLabel.text = name;
        }
        if (descriptionLabel)
        {
            descriptionLabel.text = description;
        }
        if (progressLabel)
        {
            progressLabel.text = progressText;
        }
        if (progress)
        {
            progress.value = progressValue;
        }
        _level = level;
        // One fewer marker than the level is lit. Level 3 turns on markers 0 and 1 and turns off
        // marker 2, and level 1 lights none. activeLevel needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            if (i < level - 1)
            {
                activeLevel[i].SetActive(true);
            }
            else
            {
                activeLevel[i].SetActive(false);
            }
        }
        // The two views are only switched when both are assigned. A claimable mission shows the
        // reward view and hides the progress view.
        if (rewardContents && progressContents)
        {
            if (canGet)
            {
                progressContents.gameObject.SetActive(false);
                rewardContents.gameObject.SetActive(true);
            }
            else
            {
                progressContents.gameObject.SetActive(true);
                rewardContents.gameObject.SetActive(false);
            }
        }
    }
}
