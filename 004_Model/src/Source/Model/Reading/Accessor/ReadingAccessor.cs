using System;
using System.ComponentModel;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Base reading accessor for numeric figures. 
    /// </summary>
    internal abstract class ReadingAccessor : IReadingAccessor, IDisposable
    {
        /// <summary>
        /// Gets the reading value descriptor containing all data needed for displaying
        /// the reading.
        /// </summary>
        /// <returns>Descriptor containing all data related to reading presentation.</returns>
        public abstract ReadingValue GetReadingValue();

        #region Constructors

        static ReadingAccessor()
        {
            // A single color shared by every accessor, used as the background for highlighted
            // saturation.
            SaturationBackgroundColor = new Color(255,125,13,13);
        }

        #endregion

        #region Events

        public event EventHandler<EventArgs> ReadingSourceChanged;

        #endregion

        public void Dispose()
        {
            // Subclasses release what they own in Dispose(bool) and then chain to the base.
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #region Methods

        /// <summary>
        /// Notifies a change at the source for this accessor.
        /// </summary>
        protected void OnSourceChanged()
        {
            NotifySourceChanged();
        }

        /// <summary>
        /// Sets the source changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected void OnPropertySourceChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored. A null or empty name, which
            // conventionally means that all properties changed, is also dropped.
            if (e.PropertyName != "Value")
                return;

            NotifySourceChanged();
        }

        /// <summary>
        /// Notifies the source changed.
        /// </summary>
        private void NotifySourceChanged()
        {
            // Raising the event with no subscribers is a no-op.
            ReadingSourceChanged?.Invoke(this, new EventArgs());
        }

        #endregion

        /// <summary>
        /// Gets the status 'background color', likely to be used in case of saturated results.
        /// </summary>
        /// <value>
        /// The status background.
        /// </value>
        public static readonly Color SaturationBackgroundColor;
    }
}
