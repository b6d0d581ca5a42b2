namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
    /// <summary>
    /// Contains method to match a certain type of name.
    /// </summary>
    public abstract class MatchingHelper
    {
        /// <summary>
        /// Gets the matching string which will be used in the Match method.
        /// </summary>
        public virtual string MyMessageName { get; set;}
        /// <summary>
        /// When overridden in a derived class, provide method to match the given message name.
        /// </summary>
        /// <param name="messageName">The message name which will be matched.</param>
        /// <returns>true if matched, otherwise false.</returns>
        public abstract bool Match(string messageName);
    }
}
