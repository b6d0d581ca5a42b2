using System.Text.RegularExpressions;

namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
    /// <summary>
    /// Matches a message name with its MyMessageName as wildcard, where * stands for any run of characters and ? for one character.
    /// </summary>
    public class WildcardMatching : MatchingHelper
    {
        /// <summary>
        /// Stays null until MyMessageName is set, so Match returns false before then.
        /// </summary>
        private Regex regex;

        /// <summary>
        /// Gets the wildcard string used to match a message name.
        /// </summary>
        public override string MyMessageName
        {
            get
            {
                return base.MyMessageName;
            }
            set
            {
                base.MyMessageName = value;
                // The wildcard is turned into a regular expression anchored at both ends, so it
                // must match the whole message name.
                regex = new Regex("^" + Regex.Escape(value).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.Compiled);
            }
        }

        /// <summary>
        /// Matchs a message with MyMessageName string as wildcard.
        /// </summary>
        /// <param name="messageName">The message name which will be matched.</param>
        /// <returns>true if matched, otherwise false.</returns>
        public override bool Match(string messageName)
        {
            return (regex != null && regex.IsMatch(messageName));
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
