// The village GUI's root: holds its panels and the stack of panels shown (home, village, and the panels pushed over them).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBREZA;
using OBREZA.UI.Main.Home;

/// <summary>
/// GuiController.instance lets other code reach these panels and the stack.
/// </summary>
public class GuiController : MonoBehaviour
{
	public static GuiController instance;

	public HeaderPanel headerPanel;
	public HomePanel homePanel;
	public VillagePanel villagePanel;
	public ShopPanel shopPanel;
	public HeroPanel heroPanel;
	public HeroSynthPanel synthPanel;
	public GachaResultPanel gachaResultPanel;
	public TrainingPanel trainingPanel;
	public ResearchPanel researchPanel;
	public InfoPanel infoPanel;
	public LeaderPanel leaderPanel;
	public LeaguePanel leaguePanel;
	public PlayerProfilePanel profilePanel;
	public RankingPanel rankingPanel;
	public RankingPointEventPanel rankingPointEventPanel;
	public MissionPanel missionPanel;
	public MailPanel mailPanel;
	public EventPanel eventPanel;
	public VillageAttackedMessagesPanel villageAttackedMessagesPanel;
	public ClanPanel clanPanel;
	public BattlePanel battlePanel;
	public UILabel placeLabel;

	/// <summary>
	/// The last entry is the top panel, the one currentPanel returns.
	/// </summary>
	public List<PanelController> panelStack = new List<PanelController>();

	public PanelController currentPanel
	{
		// Null when the stack is empty.
		get { return panelStack.Count > 0 ? panelStack[panelStack.Count - 1] : null; }
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// The panels start hidden, as the scene keeps them.
		foreach (PanelController panel in GetComponentsInChildren<PanelController>(true)) panel.alpha = 0f;
		headerPanel.Show();
		// The stack must hold home before homePanel.FirstShow runs.
		GoHome();
		homePanel.FirstShow();
	}

	public void PushPanel(PanelController panel)
	{
		// Hides the current panel. PushPanelOnTop alone leaves it showing underneath.
		if (currentPanel != null)
		{
			currentPanel.Hide();
		}
		PushPanelOnTop(panel);
	}

	public void PushPanelOnTop(PanelController panel)
	{
		// PanelWillPush is called before the panel joins the stack and is shown.
		panel.PanelWillPush();
		panelStack.Add(panel);
		panel.Show();
		UpdatePlace();
	}

	public void PopPanel()
	{
		// Popping an empty stack does nothing.
		if (panelStack.Count == 0)
		{
			return;
		}
		PanelController panel = currentPanel;
		panelStack.RemoveAt(panelStack.Count - 1);
		panel.Hide();
		if (currentPanel != null)
		{
			// When popping back to home, home is told its sub panel is gone before it is shown
			// again.
			if (currentPanel == homePanel)
			{
				homePanel.SubPanelWillHide();
			}
			currentPanel.Show();
			currentPanel.PanelDidPop();
		}
		UpdatePlace();
	}

	/// <summary>
	/// Opens a panel over home, which stays on the stack and showing beneath it.
	/// </summary>
	public void PushHomePanel(PanelController panel)
	{
		if (currentPanel != homePanel)
		{
			GoHome();
		}
		homePanel.SubPanelWillShow();
		PushPanelOnTop(panel);
	}

	public void PushPanelAfterGoHome(PanelController panel)
	{
		StartCoroutine(DoPushPanelAfterGoHome(panel));
	}

	IEnumerator DoPushPanelAfterGoHome(PanelController panel)
	{
		GoHome();
		// Waits for home's animation to end before pushing the new panel over it.
		while (homePanel.isAnimating)
		{
			yield return null;
		}
		PushHomePanel(panel);
	}

	public void GoHome()
	{
		// The stack becomes home or the village alone.
		ClearPanels();
		PushPanelOnTop(homePanel);
	}

	public void GoVillage()
	{
		ClearPanels();
		PushPanelOnTop(villagePanel);
	}

	public void ShowInfo(MapObject mapObject)
	{
		infoPanel.mode = InfoPanel.Mode.Info;
		PushPanel(infoPanel);
	}

	void ClearPanels()
	{
		foreach (PanelController panel in panelStack)
		{
			panel.Hide();
		}
		panelStack.Clear();
		// Runs on every clear, so home never keeps a sub panel state from the old stack.
		homePanel.SubPanelWillHide();
	}

	void UpdatePlace()
	{
		// Only the top panel's name is shown, and only when a label is set and the stack is not
		// empty.
		if (placeLabel && currentPanel != null)
		{
			placeLabel.text = currentPanel.placeName;
		}
	}
}
