// Stand-in for the Composite UI Application Block's event broker, which no package registry
// serves: only what this program calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    /// <summary>
    /// Which work items a publication reaches.
    /// </summary>
    public enum PublicationScope
    {
        /// <summary>
        /// Every subscriber of the topic.
        /// </summary>
        Global
    }

    /// <summary>
    /// A named event that publishers fire and subscribers receive.
    /// </summary>
    public class EventTopic
    {
        private readonly List<EventHandler> subscribers = new List<EventHandler>();

        /// <summary>
        /// Adds a handler that every later Fire calls.
        /// </summary>
        public void AddSubscription(EventHandler handler)
        {
            subscribers.Add(handler);
        }

        /// <summary>
        /// Calls every subscriber with the sender and the arguments.
        /// </summary>
        public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope)
        {
            // A copy, so that a subscriber may subscribe others while it runs.
            foreach (EventHandler handler in subscribers.ToArray())
            {
                handler(sender, e);
            }
        }
    }
}
