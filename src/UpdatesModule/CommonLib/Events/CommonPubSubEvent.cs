using System;
using System.Collections.Generic;

namespace IXVEVO.Omen.CommonLib.Events
{
    /// <summary>
    /// One application-wide event per payload type: every subscriber receives each published
    /// payload, in subscription order, on the publishing thread.
    /// </summary>
    public class CommonPubSubEvent<T>
    {
        private readonly List<Action<T>> subscribers = new List<Action<T>>();

        public static CommonPubSubEvent<T> Instance { get; } = new CommonPubSubEvent<T>();

        public void Subscribe(Action<T> action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public void Publish(T payload)
        {
            Action<T>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }

            foreach (var action in current)
            {
                action(payload);
            }
        }
    }
}
