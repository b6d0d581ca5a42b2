using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents an executor to be called when a message has been processed by a set of subscribers.
    /// </summary>
    public abstract class Executor
    {
    }

    /// <summary>
    /// Represents an executor with parameters and returns to be called when a message has been processed by a set of subscribers.
    /// </summary>
    /// <typeparam name="TParameter">Type of the message which is sent to the publisher and receivered by its subscribers.</typeparam>
    /// <typeparam name="TReturn">Type of the publisher's return value.</typeparam>
    public abstract class Executor<TParameter, TReturn> : Executor
    {
        /// <summary>
        /// The method which will be called when a message has been processed by a set of subscribers. An InstanceServiceProvider is needed if you want to access the TrackingSnapshot of this running (by EntryTime property); this will be done automatically when using SubscriberExecutingTrackingBehavior or PublisherExecutingTrackingBehavior.
        /// </summary>
        /// <param name="parameter">Message from the publisher.</param>
        /// <returns>The return value of the publisher.</returns>
        public abstract TReturn Execute(TParameter parameter);

        /// <summary>
        /// The method which will be called when a message has been processed by a set of subscribers, getting tracking information by an InstanceServiceProvider.
        /// </summary>
        /// <param name="parameter">Message from the publisher.</param>
        /// <returns>The return value of the publisher with InstanceServiceProvider.</returns>
        public abstract ReturnWithInstanceServiceProvider<TReturn> ExecuteWithProvider(TParameter parameter);
    }

    /// <summary>
    /// Represents an executor with parameters but no returns to be called when a message has been processed by a set of subscribers.
    /// </summary>
    /// <typeparam name="TParameter">Type of the message which is sent to the publisher and receivered by its subscribers.</typeparam>
    public abstract class Executor<TParameter> : Executor
    {
        /// <summary>
        /// The method which will be called when a message has been processed by a set of subscribers. An InstanceServiceProvider is needed if you want to access the TrackingSnapshot of this running (by EntryTime property); this will be done automatically when using SubscriberExecutingTrackingBehavior or PublisherExecutingTrackingBehavior.
        /// </summary>
        /// <param name="parameter">Message from the publisher.</param>
        public abstract void Execute(TParameter parameter);

        /// <summary>
        /// The method which will be called when a message has been processed by a set of subscribers, getting tracking information by an InstanceServiceProvider.
        /// </summary>
        /// <param name="parameter">Message from the publisher.</param>
        /// <returns>The return value of the publisher with InstanceServiceProvider.</returns>
        public abstract ReturnWithInstanceServiceProvider ExecuteWithProvider(TParameter parameter);
    }
}
