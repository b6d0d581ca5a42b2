using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that handles the type that the subscriber required and the subscriber's caller own. It's not suggested to be defined in your Chorus Service. The best practice is add them in your application program.
    /// </summary>
    public abstract class SubscriberParameterTypeConverterBehavior : SubscriberBehavior, ITypeConverterBehavior
    {
        /// <summary>
        /// When overridden in a derived class, converts the value of a specified object to the parameter that the subscriber required.
        /// </summary>
        /// <param name="value">The value which will be converted.</param>
        /// <returns>a converted object.</returns>
        public abstract object Convert(object value);

        /// <summary>
        /// Returns a string that represents subscriber parameter type converter behavior.
        /// </summary>
        /// <returns>A string that represents subscriber parameter type converter behavior.</returns>
        public override string ToString()
        {
            // Fixed text; the derived converter's own type does not appear here.
            return "Convert subscriber parameter type.";
        }

        /// <summary>
        /// Gets the type where this behavior registered. This value can not be changed.
        /// </summary>
        public override Type BehaviorType
        {
            // Sealed to this base type so that derived subscriber parameter converters share one
            // lookup key.
            get { return typeof(SubscriberParameterTypeConverterBehavior); }
        }
    }
}
