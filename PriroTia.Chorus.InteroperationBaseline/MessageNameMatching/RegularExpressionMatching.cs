using System.Text.RegularExpressions;

namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
    /// <summary>
    /// Matches a message name with its MyMessageName as regular expression.
    /// </summary>
    public class RegularExpressionMatching : MatchingHelper
    {
        /// <summary>
        /// Stays null until MyMessageName is set, so Match returns false before then.
        /// </summary>
        private Regex regex;

        /// <summary>
        /// Gets the string used to regex a message name.
        /// </summary>
        public override string MyMessageName
        {
            get
            {
                return base.MyMessageName;
            }
            set
            {
                // Compiled on every set; a null value makes the Regex constructor throw
                // ArgumentNullException, and an invalid pattern ArgumentException, before the
                // value is stored, so the name and the rule keep the earlier pattern.
                regex = new Regex(value, RegexOptions.Compiled);
                base.MyMessageName = value;
            }
        }

        /// <summary>
        /// Matchs a message with MyMessageName string as regular expression.
        /// </summary>
        /// <param name="messageName">The message name which will be matched.</param>
        /// <returns>true if matched, otherwise false.</returns>
        public override bool Match(string messageName)
        {
            // IsMatch throws ArgumentNullException for a null messageName, and the pattern is
            // unanchored, so "ab" matches "xaby".
            return (regex != null && regex.IsMatch(messageName));
        }

        /// <summary>
        /// Returns a string that represents the regular expression matching.
        /// </summary>
        /// <returns>A string that represents the regular expression matching.</returns>
        public override string ToString()
        {
            // Shows the raw pattern with no escaping.
            return "Rule: Match messages with regular expression " + MyMessageName + ".";
        }
    }
}
