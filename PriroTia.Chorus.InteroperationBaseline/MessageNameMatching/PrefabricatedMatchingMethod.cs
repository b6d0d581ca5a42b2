namespace PriroTia.Chorus.InteroperationBaseline.MessageNameMatching
{
    /// <summary>
    /// Defines the method for prefabricated matching rule.
    /// </summary>
    public enum PrefabricatedMatchingMethod
    {
        /// <summary>
        /// Uses the matching rule for the prefabricated Wildcard matching.
        /// </summary>
        Wildcard,
        /// <summary>
        /// Uses the matching rule for the prefabricated Regular Expression matching.
        /// </summary>
        RegularExpression,
    }
}
