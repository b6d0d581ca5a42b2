using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Defines the mode for handling the multiple receivings of one message from different publishers.
    /// </summary>
    public enum SubscriberParallelRunningMode
    {
        /// <summary>
        /// No more wait or start a new thread. Run this subscriber in the publisher's thread.
        /// </summary>
        ForceInPublisherThread,

        /// <summary>
        /// Use the default mode defined in Chorus Service instance.
        /// </summary>
        Default,

        /// <summary>
        /// Allow a new thread for a new publishing.
        /// </summary>
        SimpleMultithread,

        /// <summary>
        /// Allow a new thread for a new publishing. In addition, the subscriber can be cancelled by a method provided.
        /// </summary>
        CancellableMultithread,

        /// <summary>
        /// Allow a new thread for a new publishing. The old processing will not wait for the old new subscription's finishment.
        /// </summary>
        PostMultithread
    }
}
