namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
    /// <summary>
    /// Matches a message name with its MyMessageName.
    /// </summary>
    public class PrecisionMatching : MatchingHelper
    {
        /// <summary>
        /// Matchs a message with MyMessageName string.
        /// </summary>
        /// <param name="messageName">The message name which will be matched.</param>
        /// <returns>true if matched, otherwise false.</returns>
        public override bool Match(string messageName)
        {
            // Uses ordinal, case-sensitive string equality, and a null name matches only when
            // MyMessageName is also null.
            return (messageName == MyMessageName);
        }

        /// <summary>
        /// Returns a string that represents the precision matching.
        /// </summary>
        /// <returns>A string that represents the precision matching.</returns>
        public override string ToString()
        {
            // A null MyMessageName is concatenated as an empty string.
            return "Rule: Match messages with name " + MyMessageName + ".";
        }
    }
}
