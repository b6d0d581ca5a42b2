using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents behavior which will be taken in the publisher side.
    /// </summary>
    public abstract class PublisherBehavior
    {
        /// <summary>
        /// Gets the type of publisher behavior.
        /// </summary>
        public virtual Type BehaviorType
        {
            // Returns the runtime type, so each concrete behavior reports its own class unless a
            // subclass pins the value.
            get { return this.GetType(); }
        }
    }
}
