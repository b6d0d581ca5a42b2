using System;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// Provides method used by a local mode subscriber executor.
    /// </summary>
    public class LocalModeInstanceServiceProvider : InstanceServiceProvider<LocalTrackingProvider, LocalTrackingItem>
    {
        /// <summary>
        /// Initializes a local mode service provider.
        /// </summary>
        /// <param name="messageId">Id of the message related to this session.</param>
        /// <param name="messageName">Message name.</param>
        public LocalModeInstanceServiceProvider(Guid messageId, string messageName) : base(messageId, messageName) { }

        /// <summary>
        /// Initializes a local mode service provider with tracking provider provided.
        /// </summary>
        /// <param name="messageId">Id of the message related to this session.</param>
        /// <param name="messageName">Message name.</param>
        /// <param name="trackingProvider">The tracking provider to by passed to executing behavior.</param>
        public LocalModeInstanceServiceProvider(Guid messageId, string messageName, LocalTrackingProvider trackingProvider) : base(messageId, messageName, trackingProvider) { }

    }
}
