using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Provides essential methods for retrieving TrackingProvider and related information from an instance.
    /// </summary>
    public abstract class InstanceServiceProvider
    {
        /// <summary>
        /// Retrieves a BaselineTrackingProvider from the result of a service instance's running.
        /// </summary>
        /// <returns>BaselineTrackingProvider in this instance.</returns>
        public abstract TrackingProvider<TrackingItem> BaselineTrackingProvider { get; }

        /// <summary>
        /// Gets the MessageName which this subscriber is for.
        /// </summary>
        public virtual string MessageName { get; private set; }

        /// <summary>
        /// Gets the MessageId which this subscriber is for.
        /// </summary>
        public Guid MessageId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the InstanceServiceProvider class with the given messageId and parameter type.
        /// </summary>
        /// <param name="messageId">The given message id.</param>
        /// <param name="messageName">The given message name.</param>
        protected InstanceServiceProvider(Guid messageId, string messageName)
        {
            // Both values are stored as given, and the message name may be null.
            MessageName = messageName;
            MessageId = messageId;
        }
    }

    /// <summary>
    /// Provides the essential method for retrieving Instance and related information from an instance.
    /// </summary>
    /// <typeparam name="TTrackingProvider">Type of the tracking provider.</typeparam>
    /// <typeparam name="TTrackingItem">Type of the tracking item of the tracking provider.</typeparam>
    public class InstanceServiceProvider<TTrackingProvider, TTrackingItem> : InstanceServiceProvider
        where TTrackingProvider : TrackingProvider<TTrackingItem>
        where TTrackingItem : TrackingItem
    {
        /// <summary>
        /// Null when built by the two-argument constructor; BaselineTrackingProvider then returns
        /// null.
        /// </summary>
        private TTrackingProvider trackingProviderValue;

        /// <summary>
        /// Retrieves a TrackingProvider from the result of a service instance's running.
        /// </summary>
        /// <returns>TrackingProvider in this instance.</returns>
        public virtual TTrackingProvider TrackingProvider
        {
            get { return trackingProviderValue; }
        }

        /// <summary>
        /// Initializes a new instance of the InstanceServiceProvider class with the given messageId and parameter type.
        /// </summary>
        /// <param name="messageId">The given message id.</param>
        /// <param name="messageName">The given message name.</param>
        /// <param name="trackingProvider">TrackingProvider can be retrieved from this instance.</param>
        public InstanceServiceProvider(Guid messageId, string messageName, TTrackingProvider trackingProvider)
            : base(messageId, messageName)
        {
            trackingProviderValue = trackingProvider;
        }

        /// <summary>
        /// Initializes a new instance of the InstanceServiceProvider class with the given messageId and parameter type.
        /// </summary>
        /// <param name="messageId">The given message id.</param>
        /// <param name="messageName">The given message name.</param>
        public InstanceServiceProvider(Guid messageId, string messageName)
            : base(messageId, messageName)
        {
            trackingProviderValue = null;
        }

        /// <summary>
        /// Retrieves a BaselineTrackingProvider from the result of a service instance's running.
        /// </summary>
        /// <returns>BaselineTrackingProvider in this instance.</returns>
        public override TrackingProvider<TrackingItem> BaselineTrackingProvider
        {
            get
            {
                // The property is read once because it is virtual and an override could return a
                // different instance on a second call.
                TTrackingProvider trackingProvider = TrackingProvider;
                // No tracking provider means no baseline view, so the result is null rather than
                // an empty provider.
                if (trackingProvider == null)
                    return null;
                // Copies items into a List of the base type because ReadOnlyCollection of a
                // derived item type is not convertible to one of TrackingItem.
                List<TrackingItem> items;
                // Keeps the difference between null Items and empty Items: null gives null, and an
                // empty source gives an empty list.
                if (trackingProvider.Items != null)
                {
                    items = new List<TrackingItem>();
                    // The count check is only a shortcut; the loop alone would also leave the list
                    // empty.
                    if (trackingProvider.Items.Count > 0)
                    {
                        foreach (TTrackingItem item in trackingProvider.Items)
                        {
                            items.Add(item);
                        }
                    }
                }
                else
                    items = null;
                // A new provider is built on every get, so callers get a separate snapshot of the
                // item list while sharing the same behavior collection and times.
                return new TrackingProvider<TrackingItem>(items, trackingProvider.PublisherBehaviors, trackingProvider.EntryTime, trackingProvider.ExitTime);
            }
        }
    }
}
