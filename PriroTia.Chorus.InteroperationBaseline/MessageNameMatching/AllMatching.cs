namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
    /// <summary>
    /// Matches all messages.
    /// </summary>
    public class AllMatching : MatchingHelper
    {
        /// <summary>
        /// Returns true, which means match all name.
        /// </summary>
        /// <param name="messageName">The message name which will be matched.</param>
        /// <returns>true</returns>
        public override bool Match(string messageName)
        {
            // Ignores the argument, so even a null or empty message name matches.
            return true;
        }

        /// <summary>
        /// Returns a string that represents the all matching.
        /// </summary>
        /// <returns>A string that represents the all matching.</returns>
        public override string ToString()
        {
            // Fixed text; MyMessageName is not used by this rule.
            return "Rule: Match all messages.";
        }
    }
}
