using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that converts from the parameter type of the caller to the type required by the publisher. The converter can be involved by multiple places. Add the converter in behavior collection of the publisher means the converter will be involved when a multi-type or wildcard subscriber calls the publisher; add the converter in behavior collection of a subscriber means it will deal with the caller calls the publisher with parameter unmatched to the publisher requirements, no matter the receiver is a multi-type or wildcard subscriber, or a exact-type one; add the converter in the behavior collection of the publisher call means it will deal with the parameter from the specified publisher call.
    /// </summary>
    public abstract class PublisherParameterTypeConverterBehavior : PublisherBehavior, ITypeConverterBehavior
    {
        /// <summary>
        /// When overridden in a derived class, converts the value of a specified object to the parameter that the publisher required.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>A converted object.</returns>
        public abstract object Convert(object value);

        /// <summary>
        /// Returns a string that represents the publisher parameter type converter behavior.
        /// </summary>
        /// <returns>A string that represents the publisher parameter type converter behavior.</returns>
        public override string ToString()
        {
            // Fixed text; the derived converter's own type does not appear here.
            return "Convert publisher parameter type.";
        }

        /// <summary>
        /// Gets the type where this behavior registered. This value can not be changed.
        /// </summary>
        public override Type BehaviorType
        {
            // Sealed to this base type so that every derived parameter converter is grouped under
            // one key regardless of its subclass.
            get { return typeof(PublisherParameterTypeConverterBehavior); }
        }
    }
}
