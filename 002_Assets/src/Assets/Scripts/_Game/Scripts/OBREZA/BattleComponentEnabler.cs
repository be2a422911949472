/*
 * Listens on the game message bus while enabled. When a DidFinishBattle message arrives, it turns
 * off the listed battle behaviours and any components on this object found by type name.
 * Subscribing in OnEnable and unsubscribing in OnDisable means messages arrive only while this
 * component is enabled.
 */
using UnityEngine;
using Apex.Services;

namespace OBREZA
{
	public class BattleComponentEnabler : MonoBehaviour, Apex.Services.IHandleMessage<GameMessage>  
	{
		[SerializeField] Behaviour[] battleComponents = null;
		[SerializeField] string[] battleComponentNames = null;
		
		void OnEnable()
		{
			GameServices.messageBus.Subscribe<GameMessage>( this );
		}
		
		void OnDisable()
		{
			GameServices.messageBus.Unsubscribe<GameMessage>( this );
		}
		
		public void Handle( GameMessage message )
		{
			switch ( message.type )
			{
				case GameMessage.Type.DidFinishBattle:
				{
					OnDidFinishBattle();
					break;
				}
			}
		}
		
		private void OnDidFinishBattle()
		{
			foreach ( Behaviour battleComponent in battleComponents)
			{
				if (battleComponent != null)
				{
					// Before the behaviour is turned off, a Targeter on the same object is
					// disabled and its ability, if any, has Cancel called.
					Targeter targeter = battleComponent.gameObject.GetComponent<Targeter>();
					if (targeter != null)
					{
						targeter.enabled = false;
						if (targeter.ability != null)
						{
							targeter.ability.Cancel();
						}
					}

					battleComponent.enabled = false;
				}
			}
			
			foreach ( string name in battleComponentNames )
			{
				// Names that match no component, or match one that is not a Behaviour, give null
				// here and are skipped.
				Behaviour component = GetComponent( name ) as Behaviour;
				if ( component )
				{
					component.enabled = false;
				}
			}
		}
	}
}
