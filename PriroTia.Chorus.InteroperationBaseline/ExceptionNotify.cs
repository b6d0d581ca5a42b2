using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the method being called when an unhandled exception happened in a subscriber.
    /// </summary>
    /// <param name="ex">The exception happened.</param>
    public delegate void ExceptionNotify(Exception ex);
}
