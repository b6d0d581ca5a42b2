namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Notify Chorus Service to allow subscriber to track the received message during running.
    /// </summary>
    public class SubscriberExecutingTrackingBehavior : SubscriberBehavior
    {
        /// <summary>
        /// Returns a string that represents the executing tracking behavior.
        /// </summary>
        /// <returns>a string that represents the executing tracking behavior.</returns>
        public override string ToString()
        {
            // Has no state; the type itself is the signal, and the text matches the publisher-side
            // counterpart.
            return "Executing tracking.";
        }
    }
}
