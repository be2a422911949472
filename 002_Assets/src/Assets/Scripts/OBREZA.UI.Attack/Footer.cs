/*
 * Shows the battle footer's buttons according to which battle controller singleton is present, and
 * relays button presses to the owner through the public events. Start picks the button set and
 * prices the search; Update watches the star rating. Pause and ChangeSpeed share speedRate so that
 * unpausing restores the chosen speed.
 */
using System;
using UnityEngine;
using PathologicalGames;

namespace OBREZA.UI.Attack
{
	#region View

	public class Footer : AnimatedPanel 
	{
		[SerializeField] private UIButton btn_Attack;
		[SerializeField] private UIButton btn_Search;
		[SerializeField] private UIButton btn_Retreat;
		[SerializeField] private UIButton btn_Speed;
		[SerializeField] private UIButton btn_Pause;
		[SerializeField] private UILabel searchCostLabel;
		[SerializeField] private GameObject unitsTray;
		/// <summary>
		/// Each entry is matched to a Mode by its array index.
		/// </summary>
		[SerializeField] private GameObject[] modeGameObjects; // the order is the same as Mode

		public AttackUI.Mode mode
		{
			set 
			{
				// Only the entry whose index equals the mode's integer value is activated. Null
				// entries are skipped but still advance the index, so the later entries stay
				// aligned.
				int compareReference = 0;
				foreach (var targetGameObject in modeGameObjects)
				{
					if(targetGameObject)
						targetGameObject.SetActive(compareReference == (int)value);
					compareReference ++;
				}
			}
		}

		public event System.Action AttackAction;
		public event System.Action HomeAction;
		public event System.Action ProgressAction;
		public event System.Action RetreatAction;

		public int speedRate = 1;
		private void Start()
		{
			// Checked in order: the singleplayer, rescue and ranking controllers win over the
			// online one, and the online one wins over replay. With none present, the buttons keep
			// their scene state.
			if(SingleplayerController.instance != null || RescueEventBattleController.instance != null || RankingEventBattleController.instance != null)
			{
				btn_Attack.gameObject.SetActive(true);
				btn_Search.gameObject.SetActive(false);
			}
			else if(OnlineBattleController.instance != null)
			{
				btn_Attack.gameObject.SetActive(false);
				btn_Search.gameObject.SetActive(true);
			}
			else if(BattleReplayController.instance != null)
			{
				btn_Attack.gameObject.SetActive(false);
				btn_Search.gameObject.SetActive(false);
				btn_Retreat.normalSprite = "bottan_honkyo";

				unitsTray.SetActive(false);
				btn_Speed.gameObject.SetActive(true);
				btn_Pause.gameObject.SetActive(true);
			}

			// Spawn point for the star effect in Update, just below the search button, computed
			// even when that button is hidden.
			pos = new Vector3(btn_Search.gameObject.transform.position.x,btn_Search.gameObject.transform.position.y - 0.1f,btn_Search.gameObject.transform.position.z);

			if(btn_Search.gameObject.activeSelf)
			{
				var costs = new string[] {"10", "50", "75", "110", "170", "250", "380", "580", "750" ,"1000"};
				// costIndex picks the price, for example index 2 gives "75". The label text is the
				// only store of the cost, and Search parses it again.
				searchCostLabel.text = costs[BattlePanel.costIndex];
				
				if(!Game.instance.CanChargeResource(ResourceType.Gold, float.Parse(searchCostLabel.text)))
				{
					searchCostLabel.color = Color.red;
				}
				else
				{
					searchCostLabel.color = Color.white;
				}
			}
		}

		private Vector3 pos;
		private int star;
		void Update()
		{
			// If both the online and singleplayer controllers exist, the singleplayer rating
			// overrides the online one.
			int _star = 0;
			if(OnlineBattleController.instance != null)
				_star = OnlineBattleController.instance.starRating;
			if(SingleplayerController.instance != null)
				_star = SingleplayerController.instance.starRating;

			// The effect spawns only when the rating rises. star keeps the last rating seen, so a
			// steady or falling rating spawns nothing.
			if(_star > star)
			{
				PathologicalGames.PoolManager.Pools["main"].Spawn("Got_Star", pos, Quaternion.identity);
				star = _star;
			}
		}


		bool pauseStatus;
		public void Pause()
		{
			if(!pauseStatus)
			{
				// A timeScale of 0 freezes time-scaled updates. Resuming restores speedRate
				// instead of 1, so a chosen 2x or 4x speed survives the pause.
				Time.timeScale = 0;
				pauseStatus = true;
			}
			else
			{
				Time.timeScale = speedRate;
				pauseStatus = false;
			}
		}

		public void ChangeSpeed()
		{
			// Cycles 1 → 2 → 4 → 1 and swaps the button sprite. Any other value leaves speedRate
			// unchanged, but the timeScale is still set to it.
			switch(speedRate)
			{
				case 1:
					speedRate = 2;
					btn_Speed.normalSprite = "bottan_speed_2";
					break;
				case 2:
					speedRate = 4;
					btn_Speed.normalSprite = "bottan_speed_4";
					break;
				case 4:
					speedRate = 1;
					btn_Speed.normalSprite = "bottan_speed";
					break;
			}
			Time.timeScale = speedRate;
		}

		public void Search()
		{
			// The cost parsed here is the one Start wrote into the label.
			if(!Game.instance.CanChargeResource(ResourceType.Gold, float.Parse(searchCostLabel.text)))
			{
				AlertPanel.LocalizedShow("battleSearchError", "battleSearchErrorText",
				(bool ok) =>{
				}, false);
			}
			else
				LevelLoader.LoadLevel("OnlinePlayerAttack", true, true);
		}

		public void Attack()
		{
			Debug.Log("Footer Attack!");
			if(AttackAction != null)
			{
				Debug.Log("Sending Attack Action!");
				AttackAction();
			}
		}

		public void Home()
		{
			if(HomeAction != null)
				HomeAction();
		}

		public void Progress()
		{
			if(ProgressAction != null)
				ProgressAction();
		}

		public void Retreat()
		{
			// In a replay there is nothing to retreat from, so the button acts as Home.
			if(BattleReplayController.instance != null)
			{
				if(HomeAction != null)
					HomeAction();
			}
			else
			{
				if(RetreatAction != null)
					RetreatAction();
			}
		}

		public void DidProgress(float percent, int rating)
		{
		    
		}
	}
	#endregion
}
