using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents tracking item in a baseline tracking provider.
    /// </summary>
    /// <seealso cref="PriroTia.Chorus.InteroperationBaseline.TrackingProvider"/>
    public abstract class TrackingItem
    {
        /// <summary>
        /// Gets the id of this subscriber.
        /// </summary>
        public abstract Guid SubscriberId { get; }

        /// <summary>
        /// Gets the time when subscriber reports that it's started running.
        /// </summary>
        public abstract DateTime? EntryTime { get; }

        /// <summary>
        /// Gets the time when subscriber reports that it's ended running.
        /// </summary>
        public abstract DateTime? ExitTime { get; }

        /// <summary>
        /// Gets the added subscriber behavior.
        /// </summary>
        public abstract SubscriberBehaviorCollection SubscriberBehaviors { get; }

        /// <summary>
        /// Gets the status of this running.
        /// </summary>
        public abstract RunningStatus RunningStatus { get; }
    }
}
