namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the behavior specifies the default return value of the publishing.
    /// </summary>
    public class PublisherDefaultReturnBehavior<TReturn> : PublisherDefaultReturnBehavior
    {
        /// <summary>
        /// Initializes a new instance of PublisherDefaultReturnBehavior class.
        /// </summary>
        /// <param name="defaultReturn">The default return value for the publishing.</param>
        public PublisherDefaultReturnBehavior(TReturn defaultReturn)
            : base(defaultReturn)
        {
        }
    }
}
