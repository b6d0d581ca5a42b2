/*
 * Gives the two public LocalMode publisher ticket types internal constructors: one for publishers
 * that only send a parameter, one for publishers that also take a return value. Each passes its
 * id, behaviors and executor to the base class unchanged.
 */
using System;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.Interoperation.LocalMode;

namespace PriroTia.Chorus.Framework.LocalMode.PublisherManagement
{
    internal class PublisherTicket<TParameter> : PriroTia.Chorus.Interoperation.LocalMode.PublisherTicket<TParameter>
    {
        internal PublisherTicket(Guid id, PublisherBehaviorCollection behaviors, PriroTia.Chorus.InteroperationBaseline.Executor<TParameter> executor)
            : base(id, behaviors, executor)
        { }
    }

    internal class PublisherTicket<TParameter, TReturn> : PriroTia.Chorus.Interoperation.LocalMode.PublisherTicket<TParameter, TReturn>
    {
        internal PublisherTicket(Guid id, PublisherBehaviorCollection behaviors, PriroTia.Chorus.InteroperationBaseline.Executor<TParameter, TReturn> executor)
            : base(id, behaviors, executor)
        { }
    }
}
