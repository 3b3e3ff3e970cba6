// Stand-in for the Composite UI Application Block's work item and its collections, which no
// package registry serves: only what this program calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>
    /// Holds the services, event topics and objects of one part of the application.
    /// </summary>
    public class WorkItem
    {
        /// <summary>
        /// The services registered in this work item.
        /// </summary>
        public ServiceCollection Services { get; } = new ServiceCollection();

        /// <summary>
        /// The event topics of this work item.
        /// </summary>
        public EventTopicCollection EventTopics { get; } = new EventTopicCollection();

        /// <summary>
        /// The objects that this work item keeps.
        /// </summary>
        public List<object> Items { get; } = new List<object>();
    }

    /// <summary>
    /// Services registered under the type that callers ask for.
    /// </summary>
    public class ServiceCollection
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Registers a service under a type; a type takes one service only.
        /// </summary>
        public void Add(Type serviceType, object serviceInstance)
        {
            services.Add(serviceType, serviceInstance);
        }

        /// <summary>
        /// Creates a service through its injection constructor, or its parameterless one, and
        /// registers it under TRegisterAs.
        /// </summary>
        public TRegisterAs AddNew<TService, TRegisterAs>() where TService : TRegisterAs
        {
            ConstructorInfo constructor = Array.Find(typeof(TService).GetConstructors(),
                c => c.IsDefined(typeof(InjectionConstructorAttribute), false)) ?? typeof(TService).GetConstructor(Type.EmptyTypes);
            TRegisterAs service = (TRegisterAs)constructor.Invoke(null);
            Add(typeof(TRegisterAs), service);
            return service;
        }

        /// <summary>
        /// The service registered under TService, or null when there is none.
        /// </summary>
        public TService Get<TService>()
        {
            object service;
            services.TryGetValue(typeof(TService), out service);
            return (TService)service;
        }
    }

    /// <summary>
    /// Event topics by name.
    /// </summary>
    public class EventTopicCollection
    {
        private readonly Dictionary<string, EventTopic> topics = new Dictionary<string, EventTopic>();

        /// <summary>
        /// The topic of that name, made on first use so that a topic can be fired before anyone
        /// subscribes to it.
        /// </summary>
        public EventTopic this[string topicName]
        {
            get
            {
                EventTopic topic;
                if (!topics.TryGetValue(topicName, out topic))
                {
                    topic = new EventTopic();
                    topics.Add(topicName, topic);
                }
                return topic;
            }
        }
    }
}
