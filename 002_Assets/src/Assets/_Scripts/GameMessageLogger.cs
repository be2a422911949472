/*
 * Subscribes this component to GameMessage on the game services message bus while enabled and
 * unsubscribes it when disabled.
 */
using UnityEngine;
using Apex.Services;

namespace OBREZA
{
    public class GameMessageLogger : MonoBehaviour, IHandleMessage<GameMessage>
    {
        void OnEnable()
        {
            GameServices.messageBus.Subscribe<GameMessage>(this);
        }

        void OnDisable()
        {
            GameServices.messageBus.Unsubscribe<GameMessage>(this);
        }

        public void Handle(GameMessage message)
        {
        }
    }
}
