using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Provides a view to a subscriber.
    /// </summary>
    public abstract class SubscriberTicket
    {
        /// <summary>
        /// Gets the ID of the subscriber.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the type of parameter from the subscriber.
        /// </summary>
        public Type ParameterType { get; private set; }
        /// <summary>
        /// Gets the type of return from the subscriber.
        /// </summary>
        public Type ReturnType { get; private set; }

        /// <summary>
        /// Gets the behavior of the subscriber.
        /// </summary>
        public SubscriberBehaviorCollection Behaviors { get; private set; }

        /// <summary>
        /// Initializes a new instance of SubscriberTicket class. This constructor should be called by its child class only.
        /// </summary>
        /// <param name="id">ID of the subscriber.</param>
        /// <param name="parameterType">Type of parameter from the subscriber.</param>
        /// <param name="returnType">Type of return from the subscriber (null means it's a subscriber without return).</param>
        /// <param name="behaviors">Behavior of the subscriber.</param>
        protected SubscriberTicket(Guid id, Type parameterType, Type returnType, SubscriberBehaviorCollection behaviors)
        {
            // None of the arguments is checked, and the types are taken as given rather than
            // derived from TDelegate.
            this.Id = id;
            this.ParameterType = parameterType;
            // Null marks a subscriber without a return value.
            this.ReturnType = returnType;
            // Stored by reference; the ReadOnlyCollection still shows later changes to the list it
            // wraps.
            this.Behaviors = behaviors;
        }
    }

    /// <summary>
    /// Provides a view to a subscriber.
    /// </summary>
    /// <typeparam name="TDelegate">Type of the delegate of the subscriber.</typeparam>
    public abstract class SubscriberTicket<TDelegate> : SubscriberTicket
    {
        /// <summary>
        /// Gets the delegate of the subscriber.
        /// </summary>
        public TDelegate Handler { get; private set; }

        /// <summary>
        /// Initializes a new instance of SubscriberTicket class. This constructor should be called by its child class only.
        /// </summary>
        /// <param name="id">ID of the subscriber.</param>
        /// <param name="parameterType">Type of parameter from the subscriber.</param>
        /// <param name="returnType">Type of return from the subscriber (null means it's a subscriber without return).</param>
        /// <param name="behaviors">Behavior of the subscriber.</param>
        /// <param name="handler">Delegate of the subscriber.</param>
        protected SubscriberTicket(Guid id, Type parameterType, Type returnType, SubscriberBehaviorCollection behaviors, TDelegate handler)
            :base(id,parameterType,returnType,behaviors)
        {
            // The handler is not checked for null and cannot be replaced after construction.
            Handler = handler;
        }
    }
}
