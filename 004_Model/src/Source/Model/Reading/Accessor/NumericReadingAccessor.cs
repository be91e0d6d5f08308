using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Basic reading accessor for "plain" figures. 
    /// </summary>
    /// <remarks>
    /// No unit is involved. Reading value is the one given by 
    /// the <see cref="INumericProperty{T}"/> passed on the constructor
    /// </remarks>
    internal class NumericReadingAccessor : BasicNumericReadingAccessor
    {
        /// <summary>
        /// Gets the source property.
        /// </summary>
        /// <value>
        /// The source property.
        /// </value>
        public INumericProperty<double> SourceProperty { get; }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SourceProperty.PropertyChanged -= OnPropertySourceChanged;
            }
            base.Dispose(disposing);
        }
    }
}
