/*
 * Keeps the premium gacha controls in step with tickets and gems. It refreshes on Start, on each
 * enable, and 0.1 s after an "item" or "gems" server event while active. Initialize enables the SR
 * and SSR buttons only when those tickets exist, and shows either the ticket draw button or the
 * gem draw button.
 */
using UnityEngine;
using GameSparks.Core;

public class GachaPremiumPanel : MonoBehaviour
{
	public UILabel premiumTicketCountLabel;
	public UILabel gemButtonLabel;

    [SerializeField]
    private UIButton btn_SSRgacha;
    [SerializeField]
    private UIButton btn_SRgacha;

	public GameObject ticketGacharuButton;
	public GameObject gemGacharuButton;

	void Awake()
	{
		GameClient.SubscribeEvent (ItemUpdate, "item");
		GameClient.SubscribeEvent (ItemUpdate, "gems");
	}

	void Start()
	{
		Initialize();
	}

	void OnDestroy()
	{
		GameClient.UnsubscribeEvent (ItemUpdate, "item");
		GameClient.UnsubscribeEvent (ItemUpdate, "gems");
	}

	void ItemUpdate(GSData data)
	{
		if (this.gameObject.activeInHierarchy)
		{
			this.Invoke("Initialize", 0.1f);
		}
	}

	void OnEnable()
	{
		Initialize();
	}

    public void Initialize()
    {
        btn_SRgacha.isEnabled = (Game.instance.gachaSRTickets > 0);
        btn_SSRgacha.isEnabled = (Game.instance.gachaSSRTickets > 0);
        // Padded to six digits, so 12 tickets read 000012 before the suffix.
        premiumTicketCountLabel.text = Game.instance.gachaTickets.ToString("000000") + "枚";


        if (Game.instance.gachaTickets > 0)
        {
            ticketGacharuButton.SetActive (true);
			gemGacharuButton.SetActive (false);

		} else {
			ticketGacharuButton.SetActive (false);
			gemGacharuButton.SetActive (true);
		}

        // The colour is updated only while the gem button is the visible one.
        if (Game.instance.gachaTickets == 0)
		{
			if (Game.instance.gems < GameConfig.PremiumGachaCost)
			{
				gemButtonLabel.color = Color.red;
			}
			else
			{
				gemButtonLabel.color = Color.white;
			}
		}
	}
}
