using System;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Represents the behavior provides a convert method. This interface can be inheritted to create customized TypeConverter behavior.
    /// </summary>
    public interface ITypeConverterBehavior
    {
        /// <summary>
        /// When overridden in a derived class, converts the value of a specified object to an equivalent object which will meet the demanding.
        /// </summary>
        /// <param name="value">The value which will be converted.</param>
        /// <returns>The converted object.</returns>
        object Convert(object value);
    }
}
