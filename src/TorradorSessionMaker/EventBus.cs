using System.Collections.Generic;
using System.Reflection;

namespace TorradorSessionMaker {
    /// <summary>
    /// Hands each posted event to the public OnEvent(T) of every registered object, where T is the
    /// event's type, in the order of registration. Registrations changed during a post count from the
    /// next post.
    /// </summary>
    public class EventBus {
        public static EventBus Instance { get; } = new EventBus();

        private readonly List<object> subscribers = new List<object>();

        public void Register(object subscriber) {
            if (!subscribers.Contains(subscriber)) {
                subscribers.Add(subscriber);
            }
        }

        public void Unregister(object subscriber) {
            subscribers.Remove(subscriber);
        }

        public void PostEvent(object e) {
            foreach (object subscriber in subscribers.ToArray()) {
                MethodInfo handler = subscriber.GetType().GetMethod("OnEvent", BindingFlags.Public | BindingFlags.Instance, null, new[] { e.GetType() }, null);
                if (handler != null) {
                    handler.Invoke(subscriber, new[] { e });
                }
            }
        }
    }
}
