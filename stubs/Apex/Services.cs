// Stand-in for Apex's game services: a real message bus (Post delivers to the subscribers of that message type)
// and the game state manager that keeps the selectable units.
using System;
using System.Collections.Generic;
using Apex.Units;

namespace Apex.Services
{
    public interface IHandleMessage<T>
    {
        void Handle(T message);
    }

    public class BasicMessageBus
    {
        readonly Dictionary<Type, List<object>> subscribers = new Dictionary<Type, List<object>>();

        public void Subscribe<T>(IHandleMessage<T> subscriber)
        {
            if (!subscribers.TryGetValue(typeof(T), out var list)) subscribers[typeof(T)] = list = new List<object>();
            if (!list.Contains(subscriber)) list.Add(subscriber);
        }

        public void Unsubscribe<T>(IHandleMessage<T> subscriber)
        {
            if (subscribers.TryGetValue(typeof(T), out var list)) list.Remove(subscriber);
        }

        public void Post<T>(T message)
        {
            if (!subscribers.TryGetValue(typeof(T), out var list)) return;
            foreach (IHandleMessage<T> s in list.ToArray())
                if (list.Contains(s) && !(s is UnityEngine.Object o && o == null)) s.Handle(message);
        }
    }

    public class GameStateManager
    {
        internal readonly List<ISelectable> selectables = new List<ISelectable>();

        public void RegisterSelectable(ISelectable unit)
        {
            if (!selectables.Contains(unit)) selectables.Add(unit);
        }
    }

    public static class GameServices
    {
        public static readonly BasicMessageBus messageBus = new BasicMessageBus();
        public static readonly GameStateManager gameStateManager = new GameStateManager();
    }
}
