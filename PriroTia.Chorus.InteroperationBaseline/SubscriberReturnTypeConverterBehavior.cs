using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that handles the type that the subscriber own and the subscriber's caller required. It's not suggested to be defined in your Chorus Service. The best practice is add them in your application program.
    /// </summary>
    public abstract class SubscriberReturnTypeConverterBehavior : SubscriberBehavior, ITypeConverterBehavior
    {
        /// <summary>
        /// When overridden in a derived class, converts the value of a specified object to the return type of the subscriber.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>A converted object.</returns>
        public abstract object Convert(object value);

        /// <summary>
        /// Returns a string that represents the subscriber return type coverter behavior.
        /// </summary>
        /// <returns>A string that represents the subscriber return type coverter behavior.</returns>
        public override string ToString()
        {
            // Fixed text; the derived converter's own type does not appear here.
            return "Convert subscriber return type.";
        }

        /// <summary>
        /// Gets the type where this behavior registered. This value can not be changed.
        /// </summary>
        public override Type BehaviorType
        {
            // Sealed to this base type so that derived subscriber return converters share one
            // lookup key.
            get { return typeof(SubscriberReturnTypeConverterBehavior); }
        }
    }
}
