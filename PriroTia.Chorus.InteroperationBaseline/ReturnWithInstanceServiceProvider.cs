using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents a return from the calling of the service instance which support tracking feature.
    /// </summary>
    public abstract class ReturnWithInstanceServiceProvider
    {
        /// <summary>
        /// Gets the InstanceServiceProvider from the result of a service instance's running.
        /// </summary>
        public abstract InstanceServiceProvider InstanceServiceProvider { get; }
    }

    /// <summary>
    /// Represents a return from the calling of a service instance which support tracking feature and has a return value.
    /// </summary>
    /// <typeparam name="TReturn">Type of the return.</typeparam>
    public abstract class ReturnWithInstanceServiceProvider<TReturn> : ReturnWithInstanceServiceProvider
    {
        /// <summary>
        /// Gets return from the running of a service instance.
        /// </summary>
        public abstract TReturn InstanceReturn { get; }
    }
}
