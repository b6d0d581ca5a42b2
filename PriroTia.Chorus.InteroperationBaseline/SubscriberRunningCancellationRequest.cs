using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the method for the SubscriberParallelRunningMode.CancellableMultithread to cancel the running of subscribers.
    /// </summary>
    /// <param name="messageId">The id of the message.</param>
    public delegate void SubscriberRunningCancellationRequest(Guid messageId);
}
