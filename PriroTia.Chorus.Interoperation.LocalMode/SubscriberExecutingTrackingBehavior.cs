using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// A subscriber behavior used to track the executing status.
    /// </summary>
    public class SubscriberExecutingTrackingBehavior : PriroTia.Chorus.InteroperationBaseline.SubscriberExecutingTrackingBehavior
    {
        /// <summary>
        /// Gets whether subscribers included in tracking data.
        /// </summary>
        public bool IncludeSubscribers { get; private set; }
        /// <summary>
        /// Gets whether behaviors of the publisher included in tracking data.
        /// </summary>
        public bool IncludePublisherBehaviors { get; private set; }
        /// <summary>
        /// Gets whether behaviors of the subscriber included in tracking data.
        /// </summary>
        public bool IncludeSubscriberBehaviors { get; private set; }
        /// <summary>
        /// Gets how entity of the subscriber included in tracking data.
        /// </summary>
        public EntityTrackingMode IncludeEntity { get; private set; }

        /// <summary>
        /// Creates a tracking behavior used by a subscriber.
        /// </summary>
        /// <param name="includePublisherBehaviors">Whether publisher behaviors are included in tracking data.</param>
        /// <param name="includeSubscribers">Whether subscribers are included in tracking data.</param>
        /// <param name="includeSubscriberBehaviors">Whether subscribers' behaviors are included in tracking data.</param>
        /// <param name="includeEntity">How entity of the subscriber included in tracking data.</param>
        public SubscriberExecutingTrackingBehavior(bool includePublisherBehaviors, bool includeSubscribers, bool includeSubscriberBehaviors, EntityTrackingMode includeEntity)
        {
            // Flags are set only here and have private setters, so the configuration of a
            // subscriber behavior stays fixed for its lifetime.
            IncludePublisherBehaviors = includePublisherBehaviors;
            IncludeSubscribers = includeSubscribers;
            IncludeSubscriberBehaviors = includeSubscriberBehaviors;
            IncludeEntity = includeEntity;
        }

        /// <summary>
        /// Gets the description of this behavior.
        /// </summary>
        public override string ToString()
        {
            // Same wording as the publisher behavior, so the two kinds cannot be told apart from
            // this text alone; IncludeEntity prints as its enum name, such as Shadow.
            return "Executing tracking. Include publisher behaviors = " + IncludePublisherBehaviors.ToString() + ", Include subscriber = " + IncludeSubscribers.ToString() + ", Include subscriber behaviors = " + IncludeSubscriberBehaviors.ToString() + ", Include entity = " + IncludeEntity.ToString() + ".";
        }
    }
}
