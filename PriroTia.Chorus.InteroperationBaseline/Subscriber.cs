using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the method being called when a message is received.
    /// </summary>
    /// <typeparam name="TParameter">Type of the parameter where this method will receive.</typeparam>
    /// <param name="parameter">Message from the publisher.</param>
    public delegate void Subscriber<TParameter>(TParameter parameter);

    /// <summary>
    /// Represents the method being called when a message is received and return value to the publisher.
    /// </summary>
    /// <typeparam name="TParameter">Type of the parameter where this method will receive.</typeparam>
    /// <typeparam name="TReturn">Type of the return where this method will send.</typeparam>
    /// <param name="parameter">Message from the publisher.</param>
    /// <returns>The return value from the subscriber.</returns>
    public delegate TReturn Subscriber<TParameter, TReturn>(TParameter parameter);
}
