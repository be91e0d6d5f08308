namespace Minoza.Model
{
    /// <summary>
    /// Interface that defines the behavior of a value converter
    /// </summary>
    /// <typeparam name="TValue">Type of the value to be converted</typeparam>
    public interface ILimitedValueConverter<TValue>
    {
        /// <summary>
        /// Converts a value to a given type
        /// </summary>
        /// <param name="value">Value to be converted</param>
        /// <param name="convertedValue">The converted value</param>
        /// <param name="convertBack">True to convert back to initial type</param>
        /// <returns>True if convert is successful, false if not</returns>
        bool TryConvert(TValue value, out TValue convertedValue, bool convertBack = true);
    }
}
