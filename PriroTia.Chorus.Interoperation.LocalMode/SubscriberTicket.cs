using System;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// Subscriber ticket using invoker-self execution.
    /// </summary>
    /// <typeparam name="TDelegate">Type of function.</typeparam>
    public abstract class SubscriberTicket<TDelegate> : PriroTia.Chorus.InteroperationBaseline.SubscriberTicket<TDelegate>
    {
        /// <summary>
        /// Creates invoker-self executed invoker.
        /// </summary>
        protected SubscriberTicket(Guid id, Type parameterType, Type returnType, SubscriberBehaviorCollection behaviors, TDelegate handler)
            : base(id, parameterType, returnType, behaviors, handler) { }
    }
}
