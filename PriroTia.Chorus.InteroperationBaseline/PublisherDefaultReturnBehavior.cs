using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the behavior specifies the default return value of the publishing.
    /// </summary>
    public class PublisherDefaultReturnBehavior : PublisherBehavior
    {
        /// <summary>
        /// Gets the default return value of the publishing.
        /// </summary>
        public object DefaultReturn { get; private set; }
        /// <summary>
        /// Initializes a new instance of PublisherDefaultReturnBehavior class.
        /// </summary>
        /// <param name="defaultReturn">The default return value for the publishing.</param>
        public PublisherDefaultReturnBehavior(object defaultReturn)
        {
            // Null is accepted and stored as is; ToString prints "null" for it instead of calling
            // ToString on nothing.
            DefaultReturn = defaultReturn;
        }

        /// <summary>
        /// Returns a string that represents the default return value of the publishing.
        /// </summary>
        /// <returns>A string that represents the default return value of the publishing.</returns>
        public override string ToString()
        {
            // The null check is needed because DefaultReturn.ToString() would throw a
            // NullReferenceException on a null default.
            if (DefaultReturn == null)
                return "Default return: null.";
            else
                return "Default return: " + DefaultReturn.ToString() + ".";
        }

        /// <summary>
        /// Gets the type where this behavior registered. This value can not be changed.
        /// </summary>
        public override Type BehaviorType
        {
            // Sealed to this base type so that the generic default return behavior is looked up
            // under the same key.
            get { return typeof(PublisherDefaultReturnBehavior); }
        }
    }
}
