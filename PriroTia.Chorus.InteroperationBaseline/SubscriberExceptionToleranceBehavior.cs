using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the behavior toleraing exceptions from subscribers.
    /// </summary>
    public class SubscriberExceptionToleranceBehavior : SubscriberBehavior
    {
        /// <summary>
        /// Gets the notification provider for exception happened in the subscriber. Chorus Service don't use this provider, but this is only a storage for a Subscriber who will deal with this exception.
        /// </summary>
        public ExceptionNotify ExceptionNotify { get; private set; }

        /// <summary>
        /// Initializes a new instance of SubscriberExceptionToleranceBehavior class, setting Chorus Service not to register any assist.
        /// </summary>
        public SubscriberExceptionToleranceBehavior()
        {
        }

        /// <summary>
        /// Initializes a new instance of SubscriberExceptionToleranceBehavior class, which registers a method as notification on exceptions.
        /// </summary>
        /// <param name="notify">The notification provider on exceptions. A method which receives a System.Exception as parameter. The subscriber will call this method when an unhandled exception happened. Chorus Service don't use this method. It's only a storage for a Subscriber who will deal with this exception.</param>
        public SubscriberExceptionToleranceBehavior(ExceptionNotify notify)
        {
            // Null is stored as is, which gives the same state as the parameterless constructor,
            // and ToString then omits the notification part.
            ExceptionNotify = notify;
        }

        /// <summary>
        /// Returns a string that represents which method will handle the unhandled exception.
        /// </summary>
        /// <returns>A string that represents which method will handle the unhandled exception.</returns>
        public override string ToString()
        {
            // With no notify delegate, only the fixed text is returned.
            string text = "Exception tolerance.";
            if (ExceptionNotify == null) return text;
            // Names the first method target as DeclaringType.Method; for a multicast delegate only
            // the last method is shown, and DeclaringType may be null for dynamic methods.
            return text + " Send exception notification by " + ExceptionNotify.Method.DeclaringType.Name + "." + ExceptionNotify.Method.Name + ".";
        }
    }
}
