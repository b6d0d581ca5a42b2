using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Provides access to a group of the subscribers and essential information like running status.
    /// </summary>
    public abstract class TrackingProvider
    {
    }

    /// <summary>
    /// Provides access to a group of the subscribers and essential information like running status.
    /// </summary>
    /// <typeparam name="TTrackingItem">Type of the tracking item.</typeparam>
    /// <seealso cref="PriroTia.Chorus.InteroperationBaseline.TrackingItem"/>
    public class TrackingProvider<TTrackingItem> : TrackingProvider
        where TTrackingItem : TrackingItem
    {
        /// <summary>
        /// Gets the list of TrackingItem.
        /// </summary>
        public virtual ReadOnlyCollection<TTrackingItem> Items { get; private set; }
        /// <summary>
        /// Gets the behaviors the publisher.
        /// </summary>
        public virtual PublisherBehaviorCollection PublisherBehaviors { get; private set; }

        /// <summary>
        /// Gets the time when the publishing is started.
        /// </summary>
        public virtual DateTime? EntryTime { get; private set; }

        /// <summary>
        /// Gets the time when the publishing is completed.
        /// </summary>
        public virtual DateTime? ExitTime { get; private set; }

        /// <summary>
        /// Initializes a new instance of the TrackingProvider class.
        /// </summary>
        /// <param name="items">The TrackingItem set registered to this TrackingProvider.</param>
        /// <param name="publisherBehaviors">Behaviors the publisher.</param>
        /// <param name="entryTime">Time when the publishing is started.</param>
        /// <param name="exitTime">Time when the publishing is completed.</param>
        public TrackingProvider(IList<TTrackingItem> items, PublisherBehaviorCollection publisherBehaviors, DateTime? entryTime, DateTime? exitTime)
            :base()
        {
            // A null items argument leaves Items null, which is different from an empty
            // collection.
            if (items != null)
            {
                // Wraps the list without copying, so later changes to the caller's list show
                // through Items.
                Items = new ReadOnlyCollection<TTrackingItem>(items);
            }
            // Behaviors and times are stored as given, and null means unknown or not yet reached.
            PublisherBehaviors = publisherBehaviors;
            EntryTime = entryTime;
            ExitTime = exitTime;
        }

        /// <summary>
        /// For internal use. To keep site safe, this constructor will create an empty instance.
        /// </summary>
        protected TrackingProvider()
            : base()
        { }
    }
}
