namespace Minoza.Model.Indication
{
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value.Presentation;

    using Minoza.Model.Reading;
    using Minoza.Model.Tool;

    /// <summary>
    /// Defines the <see cref="IndicationEntry" />
    /// </summary>
    internal class IndicationEntry : NumericPropertyDecoratorBase<double>, IIndicationEntry
    {
        /// <summary>
        /// Defines the _decoratedNumericProperty
        /// </summary>
        private readonly NumericProperty<double> _decoratedNumericProperty;

        /// <summary>
        /// Defines the _caption
        /// </summary>
        private readonly ValueProperty<string> _caption;

        /// <summary>
        /// Gets the Type
        /// </summary>
        public EntryType Type { get; }

        /// <summary>
        /// Gets the Status
        /// </summary>
        public ReadingStatus Status { get; }

        /// <summary>
        /// Gets a value indicating whether IsKeyInformation
        /// </summary>
        public bool IsKeyInformation { get; }

        /// <summary>
        /// Gets the Caption
        /// </summary>
        public IValueProperty<string> Caption => this._caption;

        /// <summary>
        /// Initialises a new instance of the <see cref="IndicationEntry"/> class.
        /// </summary>
        /// <param name="type">Defines the type.</param>
        /// <param name="status">entry status</param>
        /// <param name="isKeyInformation">if true, read by default</param>
        /// <param name="numericProperty">Defines the numericProperty.</param>
        /// <param name="caption">Defines the caption.</param>
        public IndicationEntry(
            EntryType type,
            ReadingStatus status,
            bool isKeyInformation,
            NumericProperty<double> numericProperty,
            string caption)
            // No need to decorate caption, because indication manage caption and unit indicator
            : base(numericProperty)
        {
            // This reference to the same instance the base decorates is kept so this entry can
            // dispose it; the entry owns the property passed in.
            this._decoratedNumericProperty = numericProperty;

            // Set properties
            this.Type = type;
            this.Status = status;
            // The caption is read-only and built and owned here, so it is released together with
            // the entry.
            this._caption = PropertyBuilderPool.Instance
                .GetLocalValuePropertyBuilderInstance<string>()
                .SetValue(caption)
                .SetReadOnly(true)
                .BuildResult("Caption_property");
            this.IsKeyInformation = isKeyInformation;
        }

        /// <summary>
        /// The Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The numeric property and caption are released only on the
            // managed (disposing) path.
            base.Dispose(disposing);

            if (disposing)
            {
                // After the entry is disposed, callers must not use the numeric property they
                // passed to the constructor.
                this._decoratedNumericProperty?.Dispose();
                this._caption?.Dispose();
            }
        }
    }
}
