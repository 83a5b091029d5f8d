// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : new();
    }

    /// <summary>Hands out one instance of each event type.</summary>
    class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var e))
                    events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public class SubscriptionToken
    {
    }

    /// <summary>An event with a payload; subscribers run at once on the publisher's thread.</summary>
    public class PubSubEvent<TPayload>
    {
        readonly List<KeyValuePair<SubscriptionToken, Action<TPayload>>> subscriptions =
            new List<KeyValuePair<SubscriptionToken, Action<TPayload>>>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            var token = new SubscriptionToken();
            lock (subscriptions)
                subscriptions.Add(new KeyValuePair<SubscriptionToken, Action<TPayload>>(token, action));
            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
                subscriptions.RemoveAll(s => s.Key == token);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (subscriptions)
                subscriptions.RemoveAll(s => s.Value == subscriber);
        }

        public void Publish(TPayload payload)
        {
            KeyValuePair<SubscriptionToken, Action<TPayload>>[] current;
            lock (subscriptions)
                current = subscriptions.ToArray();
            foreach (var s in current)
                s.Value(payload);
        }
    }
}
