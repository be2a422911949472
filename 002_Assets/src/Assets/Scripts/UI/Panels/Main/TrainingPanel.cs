/*
 * Drives the troop training panel for the barracks under the grid cursor. It shows that barracks'
 * queue in a fixed set of view slots, storage and training capacity, and the total time left, and
 * it steps through the scene's barracks. Setting barracks moves the queue-updated handler to the
 * new one, which refreshes slots and capacity. Each frame Update refreshes buttons, labels and
 * timer, and while a troop button is held it trains one troop at once, then repeatedly after
 * firstDelay.
 */
using UnityEngine;
using System;


using OBREZA;
using OBREZA.UI.Main.Training;

[RequireComponent(typeof(UIPanel))]
public class TrainingPanel : AnimatedPanel
{
	[SerializeField]
	Transform troopButtons;
	[SerializeField]
	UIButton finishTroopNowButton;
	[SerializeField]
	private UILabel storageCapacityLabel;
	[SerializeField]
	private UILabel trainingCapacityLabel;
	[SerializeField]
	private UIScrollView queueScrollView;
	[SerializeField]
	private UIGrid queueGrid;
	[SerializeField]
	private UIWidget timerWidget;
	[SerializeField]
	private UILabel timeRemaining;
	[SerializeField]
	private CostView finishNowCostView;
	[SerializeField]
	private TroopQueueItemView[] queueItems;

	public bool trainFirstTroop = false;
	public bool troopPressed = false;
	public UnitDefinition troopPressedDefinition;

	private Barracks[] barracksArray;
	private Barracks _barracks;
	/// <summary>
	/// Unsubscribes the previous barracks before subscribing the new value, so only the current one
	/// refreshes the panel; the value must not be null.
	/// </summary>
	public Barracks barracks
	{
		set
		{
			if (_barracks != null)
			{
				_barracks.OnQueueUpdated -= HandleOnQueueUpdated;
			}
			_barracks = value;
			_barracks.OnQueueUpdated += HandleOnQueueUpdated;
		}
		get { return _barracks; }
	}

	private void HandleOnQueueUpdated(Barracks barracks)
	{
		UpdateQueueItems();
		UpdateCapacityInfo();
	}

	float delay = 0.1f;
	public float firstDelay = 1f;	// For the first troop, delay before actually training

	TroopButton.DisplayMode displayMode = TroopButton.DisplayMode.Count;

	[SerializeField]
	TroopInfo troopInfo;

	void Start()
	{
		troopInfo.Hide();

		// Start off with these hidden until they need to show
		finishTroopNowButton.gameObject.SetActive(false);
	}

	void GetAllBarracks()
	{
		barracksArray = UnityEngine.Object.FindObjectsOfType(typeof(Barracks)) as Barracks[];
		barracks = GridCursor.instance.gridObject.GetComponent<Barracks>();
	}
	
	public void NextBarracks()
	{
		int nextId = 0;
		// Finds the cursor's barracks by map uniqueId and takes the next index, wrapping: with 3
		// barracks, index 2 goes to 0. Without a match, index 0 is used.
		for (int i=0; i<barracksArray.Length; i++)
		{
			if (GridCursor.instance.gridObject.mapObject.uniqueId == barracksArray[i].GetComponent<GridObject>().mapObject.uniqueId)
			{
				nextId = (i==barracksArray.Length-1) ? 0 : i+1;
			}
		}
		
		barracks = barracksArray[nextId];
		GridCursor.instance.Attach(barracks.GetComponent<GridObject>());
	}
	
	public void BackBarracks()
	{
		int nextId = 0;
		// Same search stepping back: index 0 wraps to the last one, which is index 2 with 3
		// barracks.
		for (int i=0; i<barracksArray.Length; i++)
		{
			if (GridCursor.instance.gridObject.mapObject.uniqueId == barracksArray[i].GetComponent<GridObject>().mapObject.uniqueId)
			{
				nextId = (i==0) ? barracksArray.Length-1 : i-1;
			}
		}
		
		barracks = barracksArray[nextId];
		GridCursor.instance.Attach(barracks.GetComponent<GridObject>());
	}

	protected override void PanelWillShow()
	{
		GetAllBarracks();

		UpdateQueueItems();

		troopInfo.Hide();
	}

	void UpdateTroopButtons()
	{
		if( troopButtons )
		{
			// Every button's count is reset and then re-added for each queue item, so the counts
			// are rebuilt from the queue on every frame.
			troopButtons.BroadcastMessage( "ResetCount", SendMessageOptions.DontRequireReceiver );

			if( barracks )
			{
				TrainingQueueItem item;
				for( int i = 0; i < barracks.trainingQueue.Count; ++i )
				{
					item = barracks.trainingQueue[i];
					troopButtons.BroadcastMessage( "UpdateCount", item, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
	}

	public void CycleDisplayMode()
	{
		displayMode = (TroopButton.DisplayMode)(((int)displayMode + 1) % 3);
		if( troopButtons )
		{
			troopButtons.BroadcastMessage( "SetDisplayMode", displayMode );
		}
	}

	public void OnTapTroopButton( TroopButton troopButton )
	{
		// Only Info mode reacts to a tap, opening the info view for the tapped unit.
		switch( displayMode )
		{
		case TroopButton.DisplayMode.Cost:
			break;
		case TroopButton.DisplayMode.Count:
			break;
		case TroopButton.DisplayMode.Info:
			ShowTroopInfo( troopButton.unitDefinition );
			break;
		}
	}

	void ShowTroopInfo( UnitDefinition unitDefinition )
	{
		if( troopInfo )
		{
			troopInfo.unitDefinition = unitDefinition;
			troopInfo.Show();
		}
	}

	void UpdateCapacityInfo()
	{
		if( storageCapacityLabel )
		{
			storageCapacityLabel.text = string.Format("{0}/{1}", storageFill, storageCapacity);
		}
		if( trainingCapacityLabel )
		{
			trainingCapacityLabel.text = string.Format("{0}/{1}", trainingFill, trainingCapacity);
		}
	}

	void UpdateFinishTroopNowButton()
	{
	}

	int storageFill
	{
		get { return Game.instance.troops; }
	}
	int storageCapacity
	{
		get { return (int)Game.instance.maxTroops; }
	}
	int trainingFill
	{
		get { return barracks != null ? barracks.usedTrainingCapacity : 0; }
	}
	int trainingCapacity
	{
		get { return barracks != null ? barracks.trainingCapacity : 0; }
	}

	void UpdateQueueItems(UnitDefinition addedTroop = null)
	{
		// Clear the queue items
		if (barracks == null)
		{
			for (int i = 0; i < queueItems.Length; i++)
			{
				var g = queueItems[i];
				g.trainingItem = null;
			}
			return;
		}

		int queueCount = 0;
		// Fills slots in queue order; queue items beyond the slot count are not shown. Each filled
		// slot whose unit id matches the just-added troop plays its animation, so only calls from
		// TrainTroop animate.
		foreach (TrainingQueueItem item in barracks.trainingQueue)
		{
			if (queueCount >= queueItems.Length)
			{
				break;
			}

			// Update the queue item
			if (queueCount < queueItems.Length)
			{
				TroopQueueItemView g = queueItems[queueCount];
				g.trainingItem = item;
				queueCount++;

				if (addedTroop != null && g.trainingItem.troopUnitDefinition.idString.Equals(addedTroop.idString))
				{
					g.parentAnimation.Play();
				}
			}
			else
			{
				Debug.Log("Training queue is longer than UI!");
			}
		}

		// Clear the remaining queue items
		for (; queueCount < queueItems.Length; queueCount++)
		{
			TroopQueueItemView g = queueItems[queueCount];
			g.trainingItem = null;
		}
	}

	void Update()
	{
		if (barracks == null)
		{
			return;
		}
		
		UpdateTroopButtons();
		UpdateCapacityInfo();

		UpdateTotalTimer();
		UpdateFinishTroopNowButton();

		// While a button is held and the client is not waiting, one troop is queued at once. Then
		// firstDelay counts down, and a troop is queued whenever delay reaches 0: with 1 and 0.1,
		// the second troop comes about 1.1 seconds after the press.
		if (troopPressed && !GameClient.instance.IsWaiting)
		{
			if (trainFirstTroop)
			{
				TrainTroop(troopPressedDefinition);
				trainFirstTroop = false;
			}

			firstDelay -= Time.deltaTime;
			if (firstDelay <= 0)
			{
				delay -= Time.deltaTime;
				if (delay <= 0)
				{
					TrainTroop(troopPressedDefinition);
					delay = 0.1f;
				}
			}
		}
	}

	void UpdateTotalTimer()
	{
		TrainingQueueItem item = barracks != null ? barracks.PeekTroopQueue() : null;

		if (item != null)
		{
			timerWidget.alpha = 1f;
			// Negative totals show as 0. Adding just under a second before formatting turns any
			// dropping of the fraction into rounding up: 4.2 seconds is formatted as 5.1999.
			float trainingTimeRemaining = barracks.totalTimeLeft >= 0f ? barracks.totalTimeLeft : 0f;
			if (trainingTimeRemaining < 0)
			{
				trainingTimeRemaining = 0;
			}
			timeRemaining.text = GameConfig.FormatTime(trainingTimeRemaining + (1f - 0.0001f), true, "timeNone");
		}
		else
		{
			timerWidget.alpha = 0f;
		}
	}

	public void TrainTroop(UnitDefinition unitDefinition)
	{
		if (barracks != null && unitDefinition != null)
		{
			barracks.EnqueueTroop(unitDefinition);
			UpdateQueueItems(unitDefinition);
		}
	}

	public void FinishNow()
	{
		if (barracks != null)
		{
			// Cost is the time left divided by TimePerGem, rounded up: 125 seconds at 60 per gem
			// costs 3. Training completes only if the player confirms.
			int finishNowCost = Mathf.CeilToInt(barracks.totalTimeLeft/GameConfig.TimePerGem);
			string title = Language.Get("troopsFinishNowTitle","UIStrings");
			string message = Language.Get("troopsFinishNowText","UIStrings");
			AlertPanel.Show(title, string.Format(message, finishNowCost), (bool ok) =>
			{
				if (ok)
				{
					barracks.FinishTrainingNow();
				}
			}, true);
		}
	}

	void OnFinishTroop()
	{
		UpdateQueueItems();
	}
}
