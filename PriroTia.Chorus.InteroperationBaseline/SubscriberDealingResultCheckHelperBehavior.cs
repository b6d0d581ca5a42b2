using System;
using System.Globalization;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that accepts a simple method for checking whether the subscriber dealing result is finished or not. It's not suggested to be defined in your Chorus Service. The best practice is add them in your application program.
    /// </summary>
    public abstract class SubscriberDealingResultCheckHelperBehavior : SubscriberBehavior
    {
        /// <summary>
        /// When overridden in a derived class, checks whether the subscriber dealing result is finished or not.
        /// </summary>
        /// <param name="value">The dealing result which will be checked.</param>
        /// <returns>true means finished.</returns>
        public abstract bool CheckFinished(object value);

        /// <summary>
        /// Returns a string that represents subscriber dealing result check helper behavior.
        /// </summary>
        /// <returns>A string that represents subscriber dealing result check helper behavior.</returns>
        public override string ToString()
        {
            // Format has no placeholders, so this always yields the same fixed text.
            return string.Format(CultureInfo.CurrentCulture, "Dealing Result Check Helper");
        }

        /// <summary>
        /// Gets the type where this behavior registered. This value can not be changed.
        /// </summary>
        public override Type BehaviorType
        {
            // Sealed to this base type so that derived check helpers share one lookup key.
            get { return typeof(SubscriberDealingResultCheckHelperBehavior); }
        }
    }
}
