namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that forces publisher be requested only when the caller on the same machine.
    /// </summary>
    public class PublisherLocalOnlyBehavior : PublisherBehavior
    {
        /// <summary>
        /// Returns a string that represents the behavior that forces publisher be requested only when the caller on the same machine.
        /// </summary>
        /// <returns>A string that represents the behavior that forces publisher be requested only when the caller on the same machine.</returns>
        public override string ToString()
        {
            // Has no state; shares its text with the subscriber-side local-only behavior, so the
            // output alone does not tell the two apart.
            return "Local only.";
        }
    }
}
