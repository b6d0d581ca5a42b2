namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that forces publisher send the message no matter if any other pending message exists.
    /// </summary>
    public class SubscriberForceExecutionBehavior : SubscriberBehavior
    {
        /// <summary>
        /// Returns a string that represents the behavior that forces publisher send the message no matter if any other pending message exists.
        /// </summary>
        /// <returns>A string that represents the behavior that forces publisher send the message no matter if any other pending message exists.</returns>
        public override string ToString()
        {
            // Has no state; only the presence of this type in a subscriber's behaviors carries
            // meaning.
            return "Force execution.";
        }
    }
}
