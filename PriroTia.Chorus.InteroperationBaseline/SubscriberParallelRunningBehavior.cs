using System;
using System.Linq;
using PriroTia.Chorus.InteroperationBaseline.Properties;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior of the subscriber for handling the multiple receivings of one message from different publishers. Do not use this type in your application program. If you want to create your own Chorus Service, you can construct it yourself.
    /// </summary>
    public class SubscriberParallelRunningBehavior: SubscriberBehavior
    {
        /// <summary>
        /// Gets the cancellation request method in this instance.
        /// </summary>
        public SubscriberRunningCancellationRequest HandlerForCanceling { get; private set; }

        /// <summary>
        /// Gets the mode for handling the multiple receivings of one message from different publishers.
        /// </summary>
        public SubscriberParallelRunningMode Mode { get; private set; }

        /// <summary>
        /// Initializes a new instance of SubscriberParallelRunningBehavior class with a behavior not support for cancellation.
        /// </summary>
        /// <param name="mode">Mode of this instance. Only if the behavior is CancellableMultithread, it can provide cancellation support. To initialize one with cancellation support, please use the constructor with another parameter type. This will be thrown if CancellableMultithread is used.</param>
        public SubscriberParallelRunningBehavior(SubscriberParallelRunningMode mode)
        {
            // A cancellable mode needs a handler, so this constructor rejects it to keep Mode and
            // HandlerForCanceling consistent.
            if (mode == SubscriberParallelRunningMode.CancellableMultithread)
            {
                throw new ArgumentException(Resources.SubscriberParallelRunningBehavior_Constructor_NotForCanceling, "mode");
            }
            // Every other mode is stored with no handler, so HandlerForCanceling is null exactly
            // when Mode is not CancellableMultithread.
            Mode = mode;
            HandlerForCanceling = null;
        }

        /// <summary>
        /// Initializes a new instance of SubscriberParallelRunningBehavior class with cancellation support.
        /// </summary>
        /// <param name="handlerForCanceling">Provides cancellation. This constructor will set Mode to CancellableMultithread automatically.</param>
        public SubscriberParallelRunningBehavior(SubscriberRunningCancellationRequest handlerForCanceling)
        {
            // The check keeps the invariant that the cancellable mode always has a non-null
            // handler.
            if (handlerForCanceling == null) throw new ArgumentNullException("handlerForCanceling");
            Mode = SubscriberParallelRunningMode.CancellableMultithread;
            HandlerForCanceling = handlerForCanceling;
        }

        /// <summary>
        /// Returns a string that represents the parallel running status.
        /// </summary>
        /// <returns>A string that represents the parallel running status.</returns>
        public override string ToString()
        {
            // Enum ToString gives the member name, for example "Parallel running. Mode =
            // SimpleMultithread".
            string text = "Parallel running. Mode = " + Mode.ToString();
            if (HandlerForCanceling == null)
                return text + ".";
            // The output reads, for example, ", cancellable by Owner.Cancel.".
            return text + ", cancellable by " + HandlerForCanceling.Method.DeclaringType.Name + "." + HandlerForCanceling.Method.Name + ".";
        }
    }
}
