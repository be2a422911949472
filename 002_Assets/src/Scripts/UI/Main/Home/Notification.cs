/*
 * A home-screen notification bubble: setting type picks its icon sprite, Show and Hide drive the
 * Animator's "Show" bool, taps go to OnTapAction, and HarvestAll harvests every ResourceProducer
 * found in the scene.
 */
using UnityEngine;
using OBREZA.UI.Main;

namespace OBREZA.UI.Main.Home
{
	public class Notification : MonoBehaviour 
	{	
		[SerializeField]
		private UISprite iconSprite;

		private GameMessage.Type _type;
		
		public System.Action OnTapAction;

		private Animator animator;
		
		public GameMessage.Type type 
		{
			get { 
				return _type;
			}
			set { 
				_type = value;
				// Types without a case keep the sprite that was set before.
				switch(_type) {
					case GameMessage.Type.HeroCanLevelUp:
						iconSprite.spriteName = "serihu_expmax";
						break;
					case GameMessage.Type.CanHarvestResource:
						iconSprite.spriteName = "serihu_shigen";
						break;
					case GameMessage.Type.DidReceiveMail:
						iconSprite.spriteName = "serihu_mail";
						break;
					case GameMessage.Type.DidTrainTroop:
						iconSprite.spriteName = "serihu_army";
						break;
					case GameMessage.Type.DidReceiveEngunRequest:
						iconSprite.spriteName = "serihu_engun";
						break;
					case GameMessage.Type.DidReceiveRaidRequest:
						iconSprite.spriteName = "serihu_raid";
						break;
				}
			}
		}

		void Awake ()
		{
			// Fetched once; without an Animator, Show and Hide do nothing.
			animator = GetComponent<Animator>();
		}

		public void Show()
		{
			if(animator != null)
				animator.SetBool("Show", true);
		}
		
		public void Hide()
		{
			if(animator != null)
				animator.SetBool("Show", false);
		}
		
		public void OnTap ()
		{
			// With no handler assigned, a tap does nothing.
			if (OnTapAction != null) {
				OnTapAction();
			}
		}
		
		public void HarvestAll ()
		{
			// Searches the scene for active ResourceProducer objects on every call.
			var producers = FindObjectsOfType<ResourceProducer>();
			foreach (var producer in producers) {
				producer.Harvest();
			}
		}
	}
}
