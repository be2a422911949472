// The battle screen's root: switches header and footer between before, during and after the battle, starts (a replay at once) and ends the
// battle from the footer, follows its progress, then shows the result with the experience and any hero awarded.
using Apex.Services;
using UnityEngine;

namespace OBREZA.UI.Attack
{
	public class AttackUI : MonoBehaviour, IHandleMessage<GameMessage>
	{
		public enum Mode { Preparation, Battle, Result }

		public static AttackUI instance { get; private set; }

		[SerializeField] private Header header;
		[SerializeField] private Footer footer;
		[SerializeField] private Progress progress;
		[SerializeField] private ProgressView progressView;
		[SerializeField] private Result result;
		[SerializeField] private UILabel experienceLabel;
		[SerializeField] private GameObject awardHero;
		[SerializeField] private UI2DSprite awardHeroSprite;
		[SerializeField] private UILabel awardHeroLabel;

		public UIButton retreatButton;
		public UIButton homeButton;

		/// <summary>
		/// Write-only: null hides the award block, while a hero fills in its icon and a "name LvN"
		/// label.
		/// </summary>
		public HeroInstance awardHeroInstance
		{
			set
			{
				awardHero.SetActive(value != null);
				if (value != null)
				{
					awardHeroSprite.sprite2D = value.definition.LoadIconSprite();
					awardHeroLabel.text = value.definition.name + " Lv" + value.level;
				}
			}
		}

		/// <summary>
		/// Write-only; it keeps header and footer in the same phase.
		/// </summary>
		private Mode mode
		{
			set
			{
				header.mode = value;
				footer.mode = value;
			}
		}

		void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// GameMessages are received only while this component is enabled.
		/// </summary>
		void OnEnable()
		{
			GameServices.messageBus.Subscribe(this);
		}

		void OnDisable()
		{
			GameServices.messageBus.Unsubscribe(this);
		}

		/// <summary>
		/// Starts in the preparation phase with the result, progress bar, award and experience
		/// hidden. In a replay, the replay controller starts the battle at once, without the
		/// footer.
		/// </summary>
		void Start()
		{
			footer.AttackAction += Attack;
			footer.RetreatAction += Retreat;
			footer.HomeAction += Home;
			result.HomeAction += Home;
			result.alpha = 0f;
			progress.Hide();
			awardHero.SetActive(false);
			experienceLabel.gameObject.SetActive(false);
			mode = Mode.Preparation;
			if (BattleReplayController.instance != null)
				BattleReplayController.instance.StartBattle();
		}

		public void Handle(GameMessage message)
		{
			// DidDamage and DidFinishBattle read the damage rate and stars from the current battle
			// controller; any other message type is ignored.
			var battleController = BattleControllerBase.instance;
			switch (message.type)
			{
				case GameMessage.Type.RequestStartBattle:
					// The UI switches to battle mode only when DidStartBattle arrives, not when
					// the start is requested.
					battleController.StartBattle();
					break;
				case GameMessage.Type.DidStartBattle:
					mode = Mode.Battle;
					progress.Show();
					break;
				case GameMessage.Type.DidDamage:
					progressView.UpdateProgress(battleController.damageRate, battleController.starRating);
					break;
				case GameMessage.Type.DidFinishBattle:
					mode = Mode.Result;
					// The final progress is drawn once more before the bar is hidden and the
					// result is shown.
					progressView.UpdateProgress(battleController.damageRate, battleController.starRating);
					progress.Hide();
					result.Show();
					break;
			}
		}

		public void SetExperience(int experience)
		{
			experienceLabel.text = "EXP +" + experience;
			// The text is always set, but it is shown only when the battle controller's
			// shouldShowExpGet is true.
			experienceLabel.gameObject.SetActive(BattleControllerBase.instance.shouldShowExpGet);
		}

		private void Attack()
		{
			BattleControllerBase.instance.StartBattle();
		}

		private void Retreat()
		{
			// Before the battle starts, retreating just goes home; once it has started, retreating
			// finishes the battle instead.
			if (BattleControllerBase.instance.started)
				BattleControllerBase.instance.FinishBattle();
			else
				Home();
		}

		private void Home()
		{
			// Returns to the Main scene behind the transition panel.
			LevelLoader.LoadLevel("Main", true);
		}
	}
}
