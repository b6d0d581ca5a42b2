using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents behavior which will be taken in the subscriber side.
    /// </summary>
    public abstract class SubscriberBehavior
    {
        /// <summary>
        /// Gets the type of subscriber behavior.
        /// </summary>
        public virtual Type BehaviorType
        {
            // Returns the runtime type, so each concrete behavior reports its own class unless a
            // subclass pins the value.
            get { return this.GetType(); }
        }
    }
}
