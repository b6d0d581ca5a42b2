using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that forces publisher allow no more than one receiver running at the same time. After this, Chorus Service will block this message name under the publisher glance until all runnings are finished.
    /// </summary>
    public class PublisherSingleThreadBehavior : PublisherBehavior
    {
        /// <summary>
        /// Returns a string that represents the behavior that forces publisher allow no more than one receiver running at the same time.
        /// </summary>
        /// <returns>A string that represents the behavior that forces publisher allow no more than one receiver running at the same time.</returns>
        public override string ToString()
        {
            // Has no state; the restriction is expressed only by the presence of this type in a
            // behavior collection.
            return "Single thread.";
        }
    }
}
