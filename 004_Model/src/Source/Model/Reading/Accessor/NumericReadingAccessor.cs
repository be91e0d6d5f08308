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
        /// Initializes a new instance of the <see cref="NumericReadingAccessor"/> class.
        /// </summary>
        /// <param name="sourceProperty">The property whose value is the reading value.</param>
        internal NumericReadingAccessor(INumericProperty<double> sourceProperty)
            : base(() => sourceProperty.Value)
        {
            // The lambda passed to the base captures sourceProperty, so each read returns its
            // current value.
            SourceProperty = sourceProperty;
            // Notifications are forwarded only for the "Value" property, as filtered in
            // OnPropertySourceChanged.
            SourceProperty.PropertyChanged += OnPropertySourceChanged;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This removes the handler added in the constructor, so the source no longer holds
                // this accessor.
                SourceProperty.PropertyChanged -= OnPropertySourceChanged;
            }
            base.Dispose(disposing);
        }
    }
}
