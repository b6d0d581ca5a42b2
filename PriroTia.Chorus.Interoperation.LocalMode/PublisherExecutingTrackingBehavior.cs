using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// A publisher behavior used to track the executing status.
    /// </summary>
    public class PublisherExecutingTrackingBehavior : PriroTia.Chorus.InteroperationBaseline.PublisherExecutingTrackingBehavior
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
        /// Creates a tracking behavior used by a publisher.
        /// </summary>
        /// <param name="includePublisherBehaviors">Whether publisher behaviors are included in tracking data.</param>
        /// <param name="includeSubscribers">Whether subscribers are included in tracking data.</param>
        /// <param name="includeSubscriberBehaviors">Whether subscribers' behaviors are included in tracking data.</param>
        /// <param name="includeEntity">How entity of the subscriber included in tracking data.</param>
        public PublisherExecutingTrackingBehavior(bool includePublisherBehaviors, bool includeSubscribers, bool includeSubscriberBehaviors, EntityTrackingMode includeEntity)
        {
            // The constructor stores the four flags exactly as passed; they cannot change
            // afterwards, so one instance describes a single fixed tracking configuration.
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
            // The text reads the same for every instance with equal settings, e.g. "Executing
            // tracking. Include publisher behaviors = True, Include subscriber = False, Include
            // subscriber behaviors = False, Include entity = DeepCopy."
            return "Executing tracking. Include publisher behaviors = " + IncludePublisherBehaviors.ToString() + ", Include subscriber = " + IncludeSubscribers.ToString() + ", Include subscriber behaviors = " + IncludeSubscriberBehaviors.ToString() + ", Include entity = " + IncludeEntity.ToString() + ".";
        }
    }
}
