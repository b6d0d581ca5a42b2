using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Provides a view to a publisher.
    /// </summary>
    public abstract class PublisherTicket
    {
        /// <summary>
        /// Gets the ID of the publisher.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the type of parameter of the publisher.
        /// </summary>
        public Type ParameterType { get; private set; }
        /// <summary>
        /// Gets the type of return of the publisher.
        /// </summary>
        public Type ReturnType { get; private set; }

        /// <summary>
        /// Gets the behavior of the publisher.
        /// </summary>
        public PublisherBehaviorCollection Behaviors { get; private set; }

        /// <summary>
        /// Initializes a new instance of PublisherTicket class. This constructor should be called by its child class only.
        /// </summary>
        /// <param name="id">ID of the publisher.</param>
        /// <param name="parameterType">Type of parameter of the publisher.</param>
        /// <param name="returnType">Type of return of the publisher (null means it doesn't have a return value).</param>
        /// <param name="behaviors">Behavior of the publisher.</param>
        protected PublisherTicket(Guid id, Type parameterType, Type returnType, PublisherBehaviorCollection behaviors)
        {
            // None of the arguments is checked; a null behavior collection is stored as null.
            this.Id = id;
            this.ParameterType = parameterType;
            // Null here marks a publisher without a return value; the one-argument generic ticket
            // always passes null.
            this.ReturnType = returnType;
            // The collection is stored by reference, and the ReadOnlyCollection wrapper still
            // reflects changes made to the list it wraps.
            this.Behaviors = behaviors;
        }
    }

    /// <summary>
    /// Provides a view to a publisher with parameter and return.
    /// </summary>
    /// <typeparam name="TParameter">Type of the message which is sent to the publisher and receivered by its subscribers.</typeparam>
    /// <typeparam name="TReturn">Type of the publisher's return value.</typeparam>
    public abstract class PublisherTicket<TParameter, TReturn> : PublisherTicket
    {
        /// <summary>
        /// Gets the executor which is called when the publishing is finished.
        /// </summary>
        public abstract Executor<TParameter, TReturn> Executor { get; }

        /// <summary>
        /// Initializes a new instance of PublisherTicket class. This constructor should be called by its child class only.
        /// </summary>
        /// <param name="id">ID of the publisher.</param>
        /// <param name="behaviors">Behaviors of the publisher.</param>
        protected PublisherTicket(Guid id, PublisherBehaviorCollection behaviors)
            : base(id, typeof(TParameter), typeof(TReturn), behaviors)
        { }
    }

    /// <summary>
    /// Provides a view to a publisher with parameter but no return.
    /// </summary>
    /// <typeparam name="TParameter">Type of the message which is sent to the publisher and receivered by its subscribers.</typeparam>
    public abstract class PublisherTicket<TParameter> : PublisherTicket
    {
        /// <summary>
        /// Gets the executor which is called when the publishing is finished.
        /// </summary>
        public abstract Executor<TParameter> Executor { get; }

        /// <summary>
        /// Initializes a new instance of PublisherTicket class. This constructor should be called by its child class only.
        /// </summary>
        /// <param name="id">ID of the publisher.</param>
        /// <param name="behaviors">Behavior of the publisher.</param>
        protected PublisherTicket(Guid id, PublisherBehaviorCollection behaviors)
            : base(id, typeof(TParameter), null, behaviors)
        { }
    }
}
