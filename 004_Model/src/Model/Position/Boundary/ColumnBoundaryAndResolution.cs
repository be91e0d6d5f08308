namespace Minoza.Model.Position.Boundary
{
    using BaseUtil.Net.Value;

    using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

    using System;
    using System.Collections.Specialized;

    /// <summary>
    /// Defines the <see cref="ColumnBoundaryAndResolution" />
    /// </summary>
    internal class ColumnBoundaryAndResolution : IAxisBoundaryAndResolution
    {
        /// <summary>
        /// Defines the FirstColumn
        /// </summary>
        private const double FirstColumn = 1.0;

        /// <summary>
        /// Defines the Step
        /// </summary>
        private const double Step = 1.0;

        /// <summary>
        /// Defines the _columns
        /// </summary>
        private readonly IColumnCollection _columns;

        /// <summary>
        /// Defines the _boundary
        /// </summary>
        private readonly FullBoundary<double> _boundary;

        /// <summary>
        /// Defines the _resolution
        /// </summary>
        private readonly FixedResolution<double> _resolution;

        /// <summary>
        /// Gets the Boundary
        /// </summary>
        public Boundary<double> Boundary => this._boundary;

        /// <summary>
        /// Gets the Resolution
        /// </summary>
        public Resolution<double> Resolution => this._resolution;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ColumnBoundaryAndResolution"/>.
        /// </summary>
        /// <param name="columns">column entities</param>
        public ColumnBoundaryAndResolution(IColumnCollection columns)
        {
            // Checked before anything subscribes, so a null argument leaves no dangling handler.
            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }

            this._columns = columns;
            // Columns are numbered from 1, so the range is [1, Count]: 12 columns give 1..12. An
            // empty collection gives a maximum of 0, below the minimum.
            this._boundary = new FullBoundary<double>(FirstColumn, this.GetMaximum());
            // Whole-column steps; only the maximum ever changes afterwards.
            this._resolution = new FixedResolution<double>(Step);

            // register
            this._columns.CollectionChanged += this.OnColumnsCollectionChanged;
        }

        /// <summary>
        /// This method disposes the object.
        /// </summary>
        public void Dispose()
        {
            // unregister
            this._columns.CollectionChanged -= this.OnColumnsCollectionChanged;

            // dispose
            this._boundary?.Dispose();
            // The handler is detached before the boundary is disposed, so a collection change
            // during teardown cannot write to a disposed boundary.
            this._resolution?.Dispose();
        }

        /// <summary>
        /// This method is called when the column collection has changed.
        /// </summary>
        /// <param name="sender">This sender.</param>
        /// <param name="e">event parameter</param>
        private void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset re-reads the count. The minimum and step stay constant.
            this._boundary.Maximum = this.GetMaximum();
        }

        /// <summary>
        /// This method returns the max value.
        /// </summary>
        private double GetMaximum()
        {
            // The integer count is widened to double.
            return this._columns.Count;
        }
    }
}
