using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the method providing ability to retrieve TrackingProvider from an instance. It will be called when a message is received.
    /// </summary>
    /// <typeparam name="TParameter">Type of the parameter where this method will receive.</typeparam>
    /// <param name="parameter">Message from the publisher.</param>
    /// <param name="provider">Tools to check tracking information.</param>
    public delegate void SubscriberWithProvider<TParameter>(TParameter parameter, InstanceServiceProvider provider);

    /// <summary>
    /// Represents the method providing ability to retrieve TrackingProvider from an instance and return value to the publisher. It will be called when a message is received.
    /// </summary>
    /// <typeparam name="TParameter">Type of the parameter where this method will receive.</typeparam>
    /// <typeparam name="TReturn">Type of the return where this method will send.</typeparam>
    /// <param name="parameter">Message from the publisher.</param>
    /// <param name="provider">Tools to check tracking information.</param>
    /// <returns>The return value from the subscriber.</returns>
    public delegate TReturn SubscriberWithProvider<TParameter, TReturn>(TParameter parameter, InstanceServiceProvider provider);
}
