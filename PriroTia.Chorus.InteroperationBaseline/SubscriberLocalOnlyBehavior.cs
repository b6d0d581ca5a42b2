using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that forces subscriber only receive messages from the caller on the same machine.
    /// </summary>
    public class SubscriberLocalOnlyBehavior : SubscriberBehavior
    {
        /// <summary>
        /// Returns a string that represents the behavior that forces subscriber only receive messages from the caller on the same machine.
        /// </summary>
        /// <returns>A string that represents the behavior that forces subscriber only receive messages from the caller on the same machine.</returns>
        public override string ToString()
        {
            // Has no state; shares its text with the publisher-side local-only behavior.
            return "Local only.";
        }
    }
}
