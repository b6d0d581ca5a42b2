using System.Text.RegularExpressions;

namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
    /// <summary>
    /// Matches a message name with its MyMessageName as wildcard, where * stands for any run of characters and ? for one character.
    /// </summary>
    public class WildcardMatching : RegularExpressionMatching
    {
        private string wildcard;

        /// <summary>
        /// Gets the wildcard string used to match a message name.
        /// </summary>
        public override string MyMessageName
        {
            get
            {
                return wildcard;
            }
            set
            {
                // The wildcard is handed to the regular expression matching as a pattern anchored
                // at both ends, so it must match the whole message name.
                base.MyMessageName = "^" + Regex.Escape(value).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                wildcard = value;
            }
        }

        /// <summary>
        /// Returns a string that represents the wildcard matching.
        /// </summary>
        /// <returns>A string that represents the wildcard matching.</returns>
        public override string ToString()
        {
            return "Rule: Match messages with wildcard " + MyMessageName + ".";
        }
    }
}
