using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Contains a set of PublisherBehavior.
    /// </summary>
    public class PublisherBehaviorCollection : ReadOnlyCollection<PublisherBehavior>
    {
        /// <summary>
        /// Initializes a new instance of the PublisherBehaviorCollection class that is a read-only wrapper around the specified list of PublisherBehavior.
        /// </summary>
        /// <param name="behaviors">The list to wrap.</param>
        public PublisherBehaviorCollection(IList<PublisherBehavior> behaviors)
            : base(behaviors)
        { }
        /// <summary>
        /// Initializes a new instance of the PublisherBehaviorCollection class that is a read-only wrapper around a specified list of PublisherBehavior.
        /// </summary>
        /// <param name="behaviors">The PublisherBehavior set which will be contained.</param>
        public PublisherBehaviorCollection(params PublisherBehavior[] behaviors)
            : base(behaviors)
        { }
    }
}
