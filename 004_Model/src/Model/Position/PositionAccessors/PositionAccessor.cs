namespace Minoza.Model.Position
{
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Math;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;

    using Minoza.Model.Tool;
    using Minoza.Model.UltrasoundTechnology;

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// Defines the <see cref="PositionAccessor" />
    /// </summary>
    internal sealed class PositionAccessor : IPositionAccessor
    {
        /// <summary>
        /// Defines the _positionValue
        /// </summary>
        private readonly BoundedValue<double> _positionValue;

        /// <summary>
        /// Defines the _positionLinker
        /// </summary>
        private PositionLinker _positionLinker;

        /// <summary>
        /// Defines the _positionProperty
        /// </summary>
        private NumericProperty<double> _positionProperty;

        /// <summary>
        /// Defines the _unitSystemObserver
        /// </summary>
        private IChoiceValue<UnitType> _unitSystemObserver;

        /// <summary>
        /// Defines the _groupSelector
        /// </summary>
        private IChoiceValue<IGroup> _groupSelector;

        /// <summary>
        /// Defines the _observableResolution
        /// </summary>
        private IBoundedValue<double> _observableResolution;

        /// <summary>
        /// Defines the _unitConverterAccessor
        /// </summary>
        private Func<IUnitConverter<double>> _unitConverterAccessor;

        /// <summary>
        /// Defines the _positionListAccessor
        /// </summary>
        private Func<IReadOnlyList<Position>> _positionListAccessor;

        /// <summary>
        /// Defines the _isDisposed
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="PositionAccessor"/>.
        ///
        /// Notes:
        ///  This constructor uses entity link delegation to share the same "BoundedValue"
        ///  and the same "INumericProperty" as the "PositionLinker".
        ///
        /// </summary>
        /// <param name="positionLinker">Global position entity</param>
        /// <param name="positionValue">BoundedValue to link</param>
        /// <param name="positionProperty">NumericProperty to link</param>
        /// <param name="converter">IUnitConverter</param>
        /// <param name="debugName">Debug name</param>
        public PositionAccessor(
            PositionLinker positionLinker,
            BoundedValue<double> positionValue,
            NumericProperty<double> positionProperty,
            IUnitConverter<double> converter,
            string debugName = "Blank Accessor")
        {
            // Only the value and the property are checked. The linker must also be non-null, since
            // its event is subscribed below.
            positionValue.ThrowIfNull(nameof(positionValue));
            positionProperty.ThrowIfNull(nameof(positionProperty));

            // Notes: the debug name is useful to debug because it allows to see who has registered the construction
            // of this object.
            this.DebugName = debugName;

            this._positionLinker = positionLinker;
            this._positionProperty = positionProperty;
            // These are the same BoundedValue and NumericProperty instances the linker works with.
            // This accessor disposes them, and the linker, in Dispose.
            this._positionValue = positionValue;
            this.Converter = converter;

            // Register to this sender to raise model notify when position has been changed
            this._positionLinker.ChildPositionChangedFromAnExternalSet += this.OnPositionChanged;
        }

        /// <summary>
        /// Gets the Position
        /// </summary>
        public INumericProperty<double> Position => this._positionProperty;

        /// <summary>
        /// Gets the DebugName
        /// </summary>
        public string DebugName { get; }

        /// <summary>
        /// Gets the PositionValue
        /// </summary>
        public IBoundedValue<double> PositionValue => this._positionValue;

        /// <summary>
        /// Gets the Converter
        /// </summary>
        public IUnitConverter<double> Converter { get; }

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose is idempotent; a second call does nothing.
            if (this._isDisposed)
            {
                return;
            }

            // The flag is set first, so handlers that fire during teardown return early instead of
            // touching released members.
            this._isDisposed = true;

            // The accessor owns the linker. Disposing it removes the linker's subscriptions on its
            // positions before this accessor's handler is detached.
            this._positionLinker.Dispose();
            this._positionLinker.ChildPositionChangedFromAnExternalSet -= this.OnPositionChanged;
            this._positionLinker = null;

            // Dispose PresenterProperty
            this._positionProperty.Dispose();
            // Nulled after disposal; every handler checks _isDisposed before using it.
            this._positionProperty = null;

            // Dispose Observable value
            this._positionValue.Dispose();

            // Each link is optional, so each subscription is removed only if it was made.
            if (this._unitSystemObserver != null)
            {
                this._unitSystemObserver.ValueChanged -= this.OnUnitSystemChanged;
                this._unitSystemObserver = null;
            }

            if (this._groupSelector != null)
            {
                this._groupSelector.ValueChanged -= this.OnGroupSelectorChanged;
                // Only one of these two handlers was attached, depending on which group link
                // method ran. Both are removed without tracking which one.
                this._groupSelector.AvailableValues.CollectionChanged -= this.OnGroupsChanged;
                this._groupSelector = null;
            }

            if (this._observableResolution != null)
            {
                this._observableResolution.ValueChanged -= this.OnObservableResolutionChanged;
                this._observableResolution = null;
            }
        }

        /// <summary>
        /// This method links the UnitSystemObserver to the accessor, allowing to adapt objects that are depending on the unit.
        /// </summary>
        /// <param name="unitSystemObserver">The unit system observer.</param>
        public void LinkUnitSystemObserver(IChoiceValue<UnitType> unitSystemObserver)
        {
            unitSystemObserver.ThrowIfNull(nameof(unitSystemObserver));

            // One-shot link: a second call throws instead of adding a second subscription.
            if (this._unitSystemObserver != null)
            {
                throw new InvalidOperationException("Must not call LinkUnitSystemObserver twice.");
            }

            this._unitSystemObserver = unitSystemObserver;
            this._unitSystemObserver.ValueChanged += this.OnUnitSystemChanged;
        }

        /// <summary>
        /// This method links the observable resolution
        /// </summary>
        /// <param name="observableResolution">The observable resolution</param>
        public void LinkObservableResolution(IBoundedValue<double> observableResolution)
        {
            observableResolution.ThrowIfNull(nameof(observableResolution));

            this._observableResolution = observableResolution;
            // Unit parameters are applied at once from the current resolution. The property is
            // therefore configured even if the resolution never changes; the subscription follows.
            this.UpdateUnitParametersFromResolution(this._observableResolution.Value, this._observableResolution.Unit);

            // Handers
            this._observableResolution.ValueChanged += this.OnObservableResolutionChanged;
        }

        /// <summary>
        /// This method links the current group to the accessor, allowing to adapt objects that are depending on the active group.
        /// </summary>
        /// <param name="groupSelector">The current group provider.</param>
        /// <param name="positionListAccessor">Function returning a list of position in the newly selected group</param>
        /// <param name="unitConverterAccessor">Function returning the position unit converter in the newly selected group</param>
        public void LinkWithCurrentGroup(IChoiceValue<IGroup> groupSelector, Func<IReadOnlyList<Position>> positionListAccessor, Func<IUnitConverter<double>> unitConverterAccessor)
        {
            groupSelector.ThrowIfNull(nameof(groupSelector));
            positionListAccessor.ThrowIfNull(nameof(positionListAccessor));

            // LinkWithCurrentGroup and LinkWithAllGroups share _groupSelector, which makes them
            // mutually exclusive and each callable once.
            if (this._groupSelector != null)
            {
                throw new InvalidOperationException(
                    "Cannot call both LinkWithCurrentGroup() and LinkWithAllGroups(), or call either of them twice.");
            }

            this._groupSelector = groupSelector;
            this._positionListAccessor = positionListAccessor;
            // A null converter accessor is allowed; UpdateUnitConverter then leaves the current
            // converter in place.
            this._unitConverterAccessor = unitConverterAccessor;
            // Current-group mode reacts only to a change of the selected group.
            this._groupSelector.ValueChanged += this.OnGroupSelectorChanged;
        }

        /// <summary>
        /// This method link to all group to do not use the current group
        /// </summary>
        /// <param name="groupSelector">Group selector</param>
        /// <param name="positionListAccessor">Function returning a list of position in the newly selected group</param>
        /// <param name="unitConverterAccessor">Function returning the position unit converter in the newly selected group</param>
        public void LinkWithAllGroups(IChoiceValue<IGroup> groupSelector, Func<IReadOnlyList<Position>> positionListAccessor, Func<IUnitConverter<double>> unitConverterAccessor)
        {
            groupSelector.ThrowIfNull(nameof(groupSelector));
            positionListAccessor.ThrowIfNull(nameof(positionListAccessor));

            if (this._groupSelector != null)
            {
                throw new InvalidOperationException(
                    "Cannot call both LinkWithCurrentGroup() and LinkWithAllGroups(), or call either of them twice.");
            }

            this._groupSelector = groupSelector;
            this._positionListAccessor = positionListAccessor;
            this._unitConverterAccessor = unitConverterAccessor;
            // All-groups mode reacts only to groups being added, removed or replaced in the
            // available list. It never refreshes the unit converter.
            this._groupSelector.AvailableValues.CollectionChanged += this.OnGroupsChanged;
        }

        /// <summary>
        /// This method raises the position changed event
        /// </summary>
        private void RaisePositionChanged()
        {
            // Goes through the same handler as external changes, so the disposed check applies
            // here too.
            this.OnPositionChanged(this, this._positionValue.Value);
        }

        /// <summary>
        /// This method is called when the position changed
        /// </summary>
        /// <param name="sender">This sender</param>
        /// <param name="newValue">New position value</param>
        private void OnPositionChanged(object sender, double newValue)
        {
            // Prevent Disposed access
            if (this._isDisposed)
            {
                return;
            }

            // Model must be notified of all value changed,
            // otherwise sample of model won't have notification
            this._positionValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// This method is called when the unit system of the model has changed.
        /// </summary>
        /// <param name="sender">This sender.</param>
        /// <param name="e">The event parameters.</param>
        private void OnUnitSystemChanged(object sender, EventArgs e)
        {
            // Prevent Disposed access
            if (this._isDisposed)
            {
                return;
            }

            // Only the target unit of the current converter changes. A converter installed later
            // by UpdateUnitConverter keeps its own target unit until the unit system changes
            // again.
            this._positionProperty.UnitConverter.TargetUnit = this._unitSystemObserver.Value;
        }

        /// <summary>
        /// This method is called when group has changed
        /// </summary>
        /// <param name="sender">This sender.</param>
        /// <param name="e">The event parameters.</param>
        private void OnGroupSelectorChanged(object sender, EventArgs e)
        {
            // Prevent Disposed access
            if (this._isDisposed || this._positionListAccessor == null)
            {
                // Returns when the accessor is disposed or no group link exists yet.
                return;
            }

            // The value is captured before the list is swapped, so the comparison is between the
            // old and the new first position.
            var previousValue = this._positionLinker.Value;
            var positions = this._positionListAccessor.Invoke();

            // Positions are swapped first, then the converter, then the notification. Listeners
            // therefore read the new value through the new converter.
            this.UpdatePositionCollection(positions);
            this.UpdateUnitConverter();
            this.RaiseIfChanged(previousValue);
        }

        /// <summary>
        /// This method is called when any groups have changed (NOT the group selected)
        /// </summary>
        /// <param name="sender">This sender.</param>
        /// <param name="e">The event parameters.</param>
        private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Prevent Disposed access
            if (this._isDisposed || this._positionListAccessor == null)
            {
                return;
            }

            var previousValue = this._positionLinker.Value;
            var positions = this._positionListAccessor.Invoke();

            this.UpdatePositionCollection(positions);
            // No converter update on this path; the selected group has not changed.
            this.RaiseIfChanged(previousValue);
        }

        /// <summary>
        /// This method is called when the dominant value changed
        ///
        /// Notes: indication unit is driven by PointPositionRanges.Resolution
        ///
        /// </summary>
        /// <param name="sender">This sender.</param>
        /// <param name="e">The event parameters.</param>
        private void OnObservableResolutionChanged(object sender, EventArgs e)
        {
            // Prevent Disposed access
            if (this._isDisposed)
            {
                return;
            }

            this.UpdateUnitParametersFromResolution(this._observableResolution.Value, this._observableResolution.Unit);
        }

        /// <summary>
        /// This method is called when the position change
        /// </summary>
        /// <param name="positions">New positions.</param>
        private void UpdatePositionCollection(IReadOnlyList<Position> positions)
        {
            // An empty list keeps the previous positions; passing it on would make SetPositionList
            // throw.
            if (positions.Count == 0)
            {
                return;
            }

            this._positionLinker.SetPositionList(positions);
        }

        /// <summary>
        /// This update the unit converter
        /// </summary>
        private void UpdateUnitConverter()
        {
            // When only one position is provided, the converter could not be available then the converter accessor could provide null
            var unitConverter = this._unitConverterAccessor?.Invoke();

            // A null converter keeps the previous one.
            if (unitConverter == null)
            {
                return;
            }

            this._positionProperty.UnitConverter = unitConverter;
        }

        /// <summary>
        /// This method raise position changed if value has changed
        /// </summary>
        /// <param name="previousValue">Previous value</param>
        private void RaiseIfChanged(double previousValue)
        {
            var currentValue = this._positionLinker.Value;

            // No notification when the switch leaves the value approximately unchanged.
            if (Comparison.AreApproximatelyEqual(previousValue, currentValue))
            {
                return;
            }

            this.RaisePositionChanged();
        }

        /// <summary>
        /// This method updates the unit parameters of the presenter property
        /// </summary>
        /// <param name="value">Position value, expressed in <paramref name="distanceUnit"/></param>
        /// <param name="distanceUnit">Position unit</param>
        private void UpdateUnitParametersFromResolution(double value, UnitType distanceUnit)
        {
            // A zero resolution or an undefined unit leaves the previous unit parameters
            // untouched.
            if (Comparison.AreApproximatelyEqual(value, 0) || distanceUnit == UnitType.Undefined)
            {
                return;
            }

            // Convert position to mm or inches
            var defaultDecimalMillimeter = UnitProperties.GetDefaultDecimalDigitCount(UnitType.Millimeter);
            // Example: a resolution of 1 mm gives 1 in millimetres and 1/25.4 ≈ 0.03937 in inches
            // before rounding. Each is rounded to its unit's default digit count.
            var valueMillimeter = Math.Round(
                UnitUtils.Convert(value, distanceUnit, UnitType.Millimeter),
                defaultDecimalMillimeter);

            var defaultDecimalInch = UnitProperties.GetDefaultDecimalDigitCount(UnitType.Inch);
            var valueInch = Math.Round(
                UnitUtils.Convert(value, distanceUnit, UnitType.Inch),
                defaultDecimalInch);

            //Get increment list and decimal digit count in mm and inch
            var mmDecimalIncrementList = UnitProperties.GetDefaultIncrementList(UnitType.Millimeter, valueMillimeter);
            // Increment lists are built from the rounded values, so they match the digit counts
            // applied below.
            var inchDecimalIncrementList = UnitProperties.GetDefaultIncrementList(UnitType.Inch, valueInch);

            // Apply them
            this._positionProperty.UpdateUnitParameters(UnitType.Millimeter, mmDecimalIncrementList, valueMillimeter, defaultDecimalMillimeter);
            // Both units are configured every time, whatever the current display unit, so a later
            // unit-system switch needs no recompute.
            this._positionProperty.UpdateUnitParameters(UnitType.Inch, inchDecimalIncrementList, valueInch, defaultDecimalInch);
        }
    }
}
