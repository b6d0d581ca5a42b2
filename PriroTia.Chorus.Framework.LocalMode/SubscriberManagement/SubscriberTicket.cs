/*
 * Gives the public LocalMode subscriber ticket an internal constructor, which passes the id,
 * parameter and return types, behaviors and handler to the base class unchanged.
 */
using System;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.Interoperation.LocalMode;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    class SubscriberTicket<TDelegate> :
        PriroTia.Chorus.Interoperation.LocalMode.SubscriberTicket<TDelegate>
    {
        internal SubscriberTicket(Guid id, Type parameterType, Type returnType, SubscriberBehaviorCollection behaviors, TDelegate handler)
            : base(id, parameterType, returnType, behaviors, handler)
        { }
    }
}
