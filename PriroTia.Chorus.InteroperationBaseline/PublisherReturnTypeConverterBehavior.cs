using System;
using System.Linq;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that handles the type that the publisher own and the publisher's caller required. It's not suggested to be defined in your Chorus Service. The best practice is add them in your application program.
    /// </summary>
    public abstract class PublisherReturnTypeConverterBehavior : PublisherBehavior,ITypeConverterBehavior
    {
        /// <summary>
        /// When overridden in a derived class, when overridden in a derived class, converts the value of a specified object to return type of the publisher which an equivalent value.
        /// </summary>
        /// <param name="value">The value which will be converted. The type of the value depends on the return type of the subscriber on which you decided to bind this behavior to. The behavior will not be push into the pipeline if not binded to an matched subscriber.</param>
        /// <returns>A object with type of the return of the publisher (the full functions of the pipeline between, from subscerbers, to publisher).</returns>
        public abstract object Convert(object value);

        /// <summary>
        /// Returns a string that represents the publisher return type converter behavior.
        /// </summary>
        /// <returns>A string that represents the publisher return type converter behavior.</returns>
        public override string ToString()
        {
            // Fixed text; the derived converter's own type does not appear here.
            return "Convert publisher return type.";
        }

        /// <summary>
        /// Gets the type where this behavior registered. This value can not be changed.
        /// </summary>
        public override Type BehaviorType
        {
            // Sealed to this base type so that every derived converter is looked up under one key,
            // whatever its concrete class.
            get { return typeof(PublisherReturnTypeConverterBehavior); }
        }
    }
}
