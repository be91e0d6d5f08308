namespace Minoza.Model.Position.Boundary
{
    using BaseUtil.Net.Value;

    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

    using System.Collections.Specialized;

    /// <summary>
    /// Defines the <see cref="CurrentGroupColumnBoundaryAndResolution" />
    /// </summary>
    internal class CurrentGroupColumnBoundaryAndResolution : IAxisBoundaryAndResolution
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
        /// Defines the _formationNotifier
        /// </summary>
        private readonly IInternalFormationNotifier _formationNotifier;

        /// <summary>
        /// Defines the _boundary
        /// </summary>
        private readonly FullBoundary<double> _boundary;

        /// <summary>
        /// Defines the _resolution
        /// </summary>
        private readonly FixedResolution<double> _resolution;

        /// <summary>
        /// Defines the _lastCollection
        /// </summary>
        private IColumnCollection _lastCollection;

        /// <summary>
        /// Gets the Boundary
        /// </summary>
        public Boundary<double> Boundary => this._boundary;

        /// <summary>
        /// Gets the Resolution
        /// </summary>
        public Resolution<double> Resolution => this._resolution;

        /// <summary>
        /// Gets a value indicating whether IsFormationTfm
        /// </summary>
        private bool IsFormationTfm => this._formationNotifier.CurrentGroupCurrentFormationType == FormationType.Tfm && this._formationNotifier.IsValid;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CurrentGroupColumnBoundaryAndResolution"/>.
        /// </summary>
        /// <param name="formationNotifier">The formationNotifier<see cref="IInternalFormationNotifier"/></param>
        public CurrentGroupColumnBoundaryAndResolution(IInternalFormationNotifier formationNotifier)
        {
            // Must be assigned first: GetMinimum, GetMaximum and GetResolution all read the
            // notifier.
            this._formationNotifier = formationNotifier;

            // Outside a valid TFM formation the range is [0, 0] with step 0.1. In TFM it is [1,
            // column count] with step 1, e.g. 8 columns give 1..8.
            this._boundary = new FullBoundary<double>(this.GetMinimum(), this.GetMaximum());
            this._resolution = new FixedResolution<double>(this.GetResolution());

            // register to formation change
            this._formationNotifier.CurrentFormationTypeChanged += this.OnCurrentFormationChanged;

            // Attaches to the current column collection only when the formation is TFM; otherwise
            // _lastCollection stays null.
            this.RegisterToCurrentZone();
        }

        /// <summary>
        /// This method disposes the object.
        /// </summary>
        public void Dispose()
        {
            // Detached from the notifier first, so a formation change during teardown cannot
            // re-subscribe to a column collection.
            this._formationNotifier.CurrentFormationTypeChanged -= this.OnCurrentFormationChanged;

            // Clean
            this._boundary?.Dispose();
            this._resolution?.Dispose();

            // Removes the column subscription last; this is a no-op if none was made.
            this.UnregisterFromPreviousZone();
        }

        /// <summary>
        /// This method returns the minimal value of the Column
        /// </summary>
        private double GetMinimum()
        {
            if (!this.IsFormationTfm)
            {
                return 0;
            }

            return FirstColumn;
        }

        /// <summary>
        /// This method returns the maximal value of the Column
        /// </summary>
        private double GetMaximum()
        {
            if (!this.IsFormationTfm)
            {
                return 0;
            }

            // Reached only when IsFormationTfm is true, so the TFM formation value is read only in
            // that state.
            return this._formationNotifier.InternalCurrentFormation.InternalTfmFormation.Value.Columns.Count;
        }

        /// <summary>
        /// This method returns the resolution of the Column
        /// </summary>
        private double GetResolution()
        {
            if (!this.IsFormationTfm)
            {
                // Non-TFM formations use a fine non-zero step, even though the range is then [0,
                // 0].
                return 0.1;
            }

            return Step;
        }

        /// <summary>
        /// This method is triggered when the current formation has changed
        /// </summary>
        private void OnCurrentFormationChanged()
        {
            // Order matters: detach from the old collection, recompute both bounds and the step
            // from the new formation, then attach to the new collection. This way only the current
            // collection can move the maximum.
            this.UnregisterFromPreviousZone();
            this._boundary.SetBoundaries(this.GetMinimum(), this.GetMaximum());
            this._resolution.Value = this.GetResolution();
            this.RegisterToCurrentZone();
        }

        /// <summary>
        /// This method registers to current TFM zone, doing nothing if IsFormationTfm is false
        /// </summary>
        private void RegisterToCurrentZone()
        {
            // Only handle columns in TFM mode
            if (!this.IsFormationTfm)
            {
                return;
            }

            // The exact collection is kept so it can be unsubscribed later, even after the
            // formation no longer exposes it.
            this._lastCollection = this._formationNotifier.InternalCurrentFormation.InternalTfmFormation.Value.Columns;
            this._lastCollection.CollectionChanged += this.OnColumnCollectionChanged;
        }

        /// <summary>
        /// Boundary is still a mutable class which could change between two Points collection,
        /// so as we register to the column collection, we need to keep up our subscriptions.
        /// </summary>
        private void OnColumnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the maximum follows the column count; the minimum and step change only on a
            // formation change.
            this._boundary.Maximum = this.GetMaximum();
        }

        /// <summary>
        /// This method unregisters from the previous zone
        /// </summary>
        private void UnregisterFromPreviousZone()
        {
            if (this._lastCollection != null)
            {
                this._lastCollection.CollectionChanged -= this.OnColumnCollectionChanged;
            }

            // Cleared so a later call, such as Dispose after a formation change, detaches nothing
            // twice.
            this._lastCollection = null;
        }
    }
}
