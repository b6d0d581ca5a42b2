using System;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// A ticket of all calls to run methods.
    /// </summary>
    /// <typeparam name="TParameter">Type of parameter of the method.</typeparam>
    public abstract class PublisherTicket<TParameter> : PriroTia.Chorus.InteroperationBaseline.PublisherTicket<TParameter>
    {
        /// <summary>
        /// Held as the baseline executor type, so any executor derived from the baseline class can
        /// be supplied, not only the local-mode one.
        /// </summary>
        private PriroTia.Chorus.InteroperationBaseline.Executor<TParameter> executor;
        
        /// <summary>
        /// Creates a ticket.
        /// </summary>
        /// <param name="id">GUID of the method that this ticket related to.</param>
        /// <param name="behaviors">Behaviors related to the method.</param>
        /// <param name="executor">Executor to be used when running.</param>
        protected PublisherTicket(Guid id, PublisherBehaviorCollection behaviors, PriroTia.Chorus.InteroperationBaseline.Executor<TParameter> executor)
            : base(id, behaviors)
        {
            // Stored without a null check; a null executor is only seen when Executor is read and
            // used.
            this.executor = executor;
        }

        /// <summary>
        /// Gets the executor to be used when running.
        /// </summary>
        public override PriroTia.Chorus.InteroperationBaseline.Executor<TParameter> Executor
        {
            get { return executor; }
        }
    }

    /// <summary>
    /// A ticket of all calls to run methods.
    /// </summary>
    /// <typeparam name="TParameter">Type of parameter of the method.</typeparam>
    /// <typeparam name="TReturn">Type of return of the method.</typeparam>
    public abstract class PublisherTicket<TParameter, TReturn> : PriroTia.Chorus.InteroperationBaseline.PublisherTicket<TParameter, TReturn>
    {
        /// <summary>
        /// This variant carries a TReturn executor, so the ticket's parameter and return types must
        /// match the executor's exactly at compile time.
        /// </summary>
        private PriroTia.Chorus.InteroperationBaseline.Executor<TParameter, TReturn> executor;

        /// <summary>
        /// Creates a ticket.
        /// </summary>
        /// <param name="id">GUID of the method that this ticket related to.</param>
        /// <param name="behaviors">Behaviors related to the method.</param>
        /// <param name="executor">Executor to be used when running.</param>
        protected PublisherTicket(Guid id, PublisherBehaviorCollection behaviors, PriroTia.Chorus.InteroperationBaseline.Executor<TParameter, TReturn> executor)
            : base(id, behaviors)
        {
            // Set once here; the Executor override only reads it, so the executor cannot be
            // swapped after the ticket is built.
            this.executor = executor;
        }

        /// <summary>
        /// Gets the executor to be used when running.
        /// </summary>
        public override PriroTia.Chorus.InteroperationBaseline.Executor<TParameter, TReturn> Executor
        {
            get { return executor; }
        }
    }
}
