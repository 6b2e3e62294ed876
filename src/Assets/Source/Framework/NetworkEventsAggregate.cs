using System.Collections.Generic;
using ValneRex.Framework;

namespace Assets.Source.Framework
{
    /// <summary>
    /// For situations where you nest NetworkLoadingProgress or any other class that implements INetworkEvents, have a single NetworkGetInterceptor, and want to have both of them receive events.
    /// </summary>
    internal class NetworkEventsAggregate : INetworkEvents
    {
        /// <summary>
        /// Public and mutable, so consumers can be added or removed after construction. Each event
        /// goes to every consumer in list order.
        /// </summary>
        public readonly List<INetworkEvents> Consumers = new List<INetworkEvents>();

        /// <summary>
        /// With no arguments the aggregate starts empty and forwards nothing until consumers are
        /// added.
        /// </summary>
        public NetworkEventsAggregate(params INetworkEvents[] eventHandlers)
        {
            Consumers.AddRange(eventHandlers);
        }

        /// <summary>
        /// Delivery is sequential. An exception thrown by one consumer stops delivery to the
        /// consumers after it.
        /// </summary>
        public void StartedFetching(string url, RequestInfo info)
        {
            foreach (INetworkEvents eh in Consumers)
            {
                eh.StartedFetching(url, info);
            }
        }

        public void Success(string url)
        {
            foreach (INetworkEvents eh in Consumers)
            {
                eh.Success(url);
            }
        }

        public void Failure(string url)
        {
            foreach (INetworkEvents eh in Consumers)
            {
                eh.Failure(url);
            }

        }

        public void Retrying(string url)
        {
            foreach (INetworkEvents eh in Consumers)
            {
                eh.Retrying(url);
            }
        }
    }
}
