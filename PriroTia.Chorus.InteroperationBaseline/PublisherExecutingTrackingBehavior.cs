namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Notify Chorus Service to track the published message during running.
    /// </summary>
    public class PublisherExecutingTrackingBehavior : PublisherBehavior
    {
        /// <summary>
        /// Returns a string that represents the executing tracking behavior.
        /// </summary>
        /// <returns>A string that represents the executing tracking behavior.</returns>
        public override string ToString()
        {
            // Has no state; the type itself is the signal, so all instances are interchangeable.
            return "Executing tracking.";
        }
    }
}
