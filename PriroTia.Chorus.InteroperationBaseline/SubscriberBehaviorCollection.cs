using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Contains a set of SubscriberBehavior.
    /// </summary>
    public class SubscriberBehaviorCollection:ReadOnlyCollection<SubscriberBehavior>
    {
        /// <summary>
        /// Initializes a new instance of the SubscriberBehaviorCollection class that is a read-only wrapper around the specified list of SubscriberBehavior.
        /// </summary>
        /// <param name="behaviors">The list to wrap.</param>
        public SubscriberBehaviorCollection(IList<SubscriberBehavior> behaviors)
            : base(behaviors)
        {}
        /// <summary>
        /// Initializes a new instance of the SubscriberBehaviorCollection class that is a read-only wrapper around a specified list of SubscriberBehavior.
        /// </summary>
        /// <param name="behaviors">The SubscriberBehavior set which will be contained.</param>
        public SubscriberBehaviorCollection(params SubscriberBehavior[] behaviors)
            : base(behaviors)
        {}
    }
}
