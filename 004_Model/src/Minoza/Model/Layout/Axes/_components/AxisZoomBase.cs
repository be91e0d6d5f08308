/*
 * Turns a zoom factor and a pan factor from a read-only zoom/pan source into editable zoom start,
 * end and center values on an axis. Getters derive the visible window from the axis limits and the
 * current factors through ZoomPanUtils. Setters do the reverse: they compute new factors and send
 * them through the zoom command with this axis's identifier instead of writing a value here.
 * Triggers on the source's factors and zoomability re-notify the three computed bounded values.
 * Subclasses supply the factors and axis limits, and the values, properties and triggers created
 * here are collected in one composite that is released on dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Extensions;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// The axis zoom base.
    /// </summary>
    internal abstract class AxisZoomBase : IInternalAxisZoom
    {
        #region private fields

        /// <summary>
        /// Collects the values, properties and triggers created here so that one Dispose releases
        /// them together.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();
        /// <summary>
        /// Source of the axis limits read by the getters and used as the live bounds of start and
        /// end.
        /// </summary>
        private readonly IAxis _referenceAxis;
        /// <summary>
        /// Sent with each zoom command to name which zoom/pan is to change.
        /// </summary>
        private readonly ZoomPanIdentifier _zoomPanIdentifier;
        private readonly IZoomCommand _zoomCommand;

        /// <summary>
        /// Kept beyond construction so the change handlers can notify on them; they are assigned
        /// through the out parameters of the Create methods, which readonly fields allow only
        /// inside the constructor.
        /// </summary>
        private readonly BoundedValue<double> _zoomStartBoundedValue, _zoomEndBoundedValue, _zoomCenterBoundedValue;

        #endregion

        #region interface implementations

        /// <inheritdoc />
        public abstract INumericProperty<double> ZoomFactor { get; }

        /// <inheritdoc />
        public abstract INumericProperty<double> ZoomedInPercent { get; }

        /// <inheritdoc />
        public abstract INumericProperty<double> PanFactor { get; }

        /// <inheritdoc />
        public abstract INumericProperty<double> PanPercent { get; }

        #endregion

        #region virtual methods

        /// <summary>
        /// Supplies the limits the setters use to compute new factors; the getters read
        /// _referenceAxis directly instead.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected abstract void GetAxisLimits(out double axisStart, out double axisEnd);

        /// <summary>
        /// Read by the start, end and center getters and by both center boundaries.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected abstract double GetZoomFactor();

        /// <summary>
        /// Read together with the zoom factor whenever the visible window is recomputed.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected abstract double GetPanFactor();

        #endregion

        #region public properties

        /// <inheritdoc />
        public IValueProperty<bool> IsLockable { get; }

        /// <inheritdoc />
        public IValueProperty<bool> IsZoomable { get; }

        /// <inheritdoc />
        public INumericProperty<double> ZoomStart { get; }

        /// <inheritdoc />
        public INumericProperty<double> ZoomEnd { get; }

        /// <inheritdoc />
        public INumericProperty<double> ZoomCenter { get; }

        /// <inheritdoc />
        public IReadOnlyZoomPan ReferenceZoomPan { get; }

        /// <summary>
        /// Returns true if this <see cref="AxisZoomBase"/> instance is disposed.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected bool IsDisposed { get; private set; }

        #endregion

        #region construction and finalization

        /// <summary>
        /// Checks the three reference arguments, then builds in dependency order: ReferenceZoomPan
        /// and _referenceAxis must be set before the Create methods read them, and the triggers are
        /// attached last so no handler can run before all three bounded value fields are assigned.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected AxisZoomBase(IAxis referenceAxis, IReadOnlyZoomPan referenceZoomPan,
                               ZoomPanIdentifier zoomPanIdentifier, IZoomCommand zoomCommand)
        {
            if (referenceAxis == null)
            {
                throw new ArgumentNullException(nameof(referenceAxis));
            }

            if (referenceZoomPan == null)
            {
                throw new ArgumentNullException(nameof(referenceZoomPan));
            }

            if (zoomCommand == null)
            {
                throw new ArgumentNullException(nameof(zoomCommand));
            }

            _referenceAxis = referenceAxis;
            _zoomPanIdentifier = zoomPanIdentifier;
            _zoomCommand = zoomCommand;

            ReferenceZoomPan = referenceZoomPan;
            IsLockable = CreateIsLockableProperty();
            IsZoomable = CreateIsZoomableProperty();
            ZoomStart = CreateZoomStartProperty(out _zoomStartBoundedValue);
            ZoomEnd = CreateZoomEndProperty(out _zoomEndBoundedValue);
            ZoomCenter = CreateZoomCenterProperty(out _zoomCenterBoundedValue);

            SubscribeToReferenceZoomPanEvents();
        }

        #endregion

        #region public methods

        /// <inheritdoc />
        public virtual void SetZoomPan(double zoomFactor, double panFactor)
        {
            // Throws before validation or the command when the source is not zoomable.
            EnsureIsZoomable();

            // Validation is left to ZoomPanUtils; the factors are then sent through the command,
            // not stored here, so the factor and window properties follow whatever the source then
            // reports.
            ZoomPanUtils.EnsureZoomAndPanFactorAreValid(zoomFactor, panFactor);
            _zoomCommand.SetZoomAndPan(_zoomPanIdentifier, zoomFactor, panFactor);
        }

        /// <inheritdoc />
        public void Reset()
        {
            EnsureIsZoomable();

            // If the reset changes the source's factors, the triggers below refresh start, end and
            // center.
            _zoomCommand.ResetZoomAndPan(_zoomPanIdentifier);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Finalization is suppressed first; Dispose(bool) turns every call after the first
            // into a no-op.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion

        #region protected methods

        [ExcludeFromCodeCoverage]
        protected virtual void Dispose(bool disposing)
        {
            // A false flag or an earlier disposal skips the work, so the composite is disposed at
            // most once per instance.
            if (!disposing || IsDisposed)
            {
                return;
            }

            _disposables.Dispose();

            IsDisposed = true;
        }

        [ExcludeFromCodeCoverage]
        protected void EnsureIsZoomable()
        {
            // Guard for the commands sent from this class; the bounded values use the same
            // condition for their read-only state.
            if (ReferenceZoomPan.IsZoomable.Value == false)
            {
                throw new InvalidOperationException("Cannot change zoom or pan factor if not zoomable.");
            }
        }

        /// <summary>
        /// Creates <see cref="ZoomFactor"/>.
        /// </summary>
        /// <param name="zoomFactorBoundedValue"> The bounded value for the zoom factor. </param>
        /// <returns> <see cref="ZoomFactor"/>. </returns>
        [ExcludeFromCodeCoverage]
        protected INumericProperty<double> CreateZoomFactorProperty(IBoundedValue<double> zoomFactorBoundedValue)
        {
            // Read-only pass-through of the given bounded value; the property is disposed with
            // this instance, the source value is not.
            NumericProperty<double> property =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreateZoomFactorProperty)).
                SetSourceValue(zoomFactorBoundedValue).
                SetReadonly(true).
                BuildResult(nameof(ZoomFactor));
            _disposables.Add(property);

            return property;
        }

        /// <summary>
        /// Creates <see cref="ZoomedInPercent"/>.
        /// </summary>
        /// <param name="zoomFactorBoundedValue"> The bounded value for the zoom factor. </param>
        /// <returns> <see cref="ZoomedInPercent"/>. </returns>
        [ExcludeFromCodeCoverage]
        protected INumericProperty<double> CreateZoomedInPercentProperty(IBoundedValue<double> zoomFactorBoundedValue)
        {
            // Converts between the zoom factor in unity and the percent of the axis hidden by
            // zooming; because the property is writable, percent entries are converted back into a
            // factor for the source value.
            TrulyCustomUnitConverter<double> unitConverter =
                new TrulyCustomUnitConverter<double>(sourceUnit: UnitType.Percent, targetUnit: UnitType.Unity,
                                                     convertFunction: ConvertToZoomedInPercent,
                                                     convertBackFunction: ConvertBackFromZoomPercent);

            NumericProperty<double> property =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreateZoomedInPercentProperty)).
                SetSourceValue(zoomFactorBoundedValue).
                SetUnitConverter(unitConverter).
                SetUnit(UnitType.Percent).
                AddUnitParameters(UnitType.Percent, new[] { 1.0, 10.0 }, 10.0, 0).
                SetReadonly(false).
                BuildResult(nameof(ZoomFactor));
            _disposables.Add(property);

            return property;
        }

        private static double ConvertToZoomedInPercent(double zoom)
        {
            // The share of the axis outside the window: zoom 1 gives 0, zoom 2 gives (1 - 0.5) *
            // 100 = 50, and zoom 4 gives 75.
            return (1.0 - (1.0 / zoom)) * 100.0;
        }

        private static double ConvertBackFromZoomPercent(double zoomPercent)
        {
            // Inverse of the forward conversion: 50 gives 1 / (1 - 0.5) = 2, and 75 gives 4.
            const double epsilon = 0.000001;

            // At 100 percent the formula would divide by zero, so values within one millionth of
            // 100 return a fixed factor of 100 instead.
            if (Math.Abs(zoomPercent - 100.0) < epsilon)
            {
                return 100.0;
            }

            return 1.0 / (1.0 - (zoomPercent / 100.0));
        }

        /// <summary>
        /// Creates <see cref="PanFactor"/>.
        /// </summary>
        /// <param name="panFactorBoundedValue"> The bounded value for the pan factor. </param>
        /// <returns> <see cref="PanFactor"/>. </returns>
        [ExcludeFromCodeCoverage]
        protected INumericProperty<double> CreatePanFactorProperty(IBoundedValue<double> panFactorBoundedValue)
        {
            // Read-only pass-through, built like the zoom factor property.
            NumericProperty<double> property =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreatePanFactorProperty)).
                SetSourceValue(panFactorBoundedValue).
                SetReadonly(true).
                BuildResult(nameof(PanFactor));
            _disposables.Add(property);

            return property;
        }

        /// <summary>
        /// Creates <see cref="PanPercent"/>.
        /// </summary>
        /// <param name="panFactorBoundedValue"> The bounded value for the pan factor. </param>
        /// <returns> <see cref="PanPercent"/>. </returns>
        [ExcludeFromCodeCoverage]
        protected INumericProperty<double> CreatePanPercentProperty(IBoundedValue<double> panFactorBoundedValue)
        {
            // Percent is the pan factor times 100: a pan of 0.25 shows as 25, and an entry of 40
            // becomes 0.4.
            TrulyCustomUnitConverter<double> unitConverter =
                new TrulyCustomUnitConverter<double>(sourceUnit: UnitType.Percent, targetUnit: UnitType.Unity,
                                                     convertFunction: pan => pan * 100.0,
                                                     convertBackFunction: panPercent => panPercent / 100.0);

            NumericProperty<double> property =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreatePanPercentProperty)).
                SetSourceValue(panFactorBoundedValue).
                SetUnitConverter(unitConverter).
                SetUnit(UnitType.Percent).
                AddUnitParameters(UnitType.Percent, new[] { 1.0, 10.0 }, 10.0, 0).
                SetReadonly(false).
                BuildResult(nameof(PanPercent));
            _disposables.Add(property);

            return property;
        }

        /// <summary>
        /// Computes the window from the full axis limits and the current factors, then keeps only
        /// the start output.
        /// </summary>
        private double GetZoomStart()
        {
            double zoomFactor = GetZoomFactor();
            double panFactor = GetPanFactor();

            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(_referenceAxis.Start.Value, _referenceAxis.End.Value,
                                                                   zoomFactor, panFactor, out double zoomStart, out _);

            return zoomStart;
        }

        /// <summary>
        /// Holds the current zoom end and recomputes both factors so that the window runs from the
        /// new start to that end; ZoomStart reflects the change only once the source reports the
        /// new factors.
        /// </summary>
        private void SetZoomStart(double zoomStart)
        {
            EnsureIsZoomable();

            GetAxisLimits(out double axisStart, out double axisEnd);

            // Read before the command is sent, so the end comes from the factors still in effect.
            double currentZoomEnd = GetZoomEnd();
            double newZoomFactor = ZoomPanUtils.CalculateZoomFactor(axisStart, axisEnd, zoomStart, currentZoomEnd);
            double newPanFactor = ZoomPanUtils.CalculatePanFactor(axisStart, axisEnd, zoomStart, currentZoomEnd);

            _zoomCommand.SetZoomAndPan(_zoomPanIdentifier, newZoomFactor, newPanFactor);
        }

        private double GetZoomEnd()
        {
            double zoomFactor = GetZoomFactor();
            double panFactor = GetPanFactor();

            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(_referenceAxis.Start.Value, _referenceAxis.End.Value,
                                                                   zoomFactor, panFactor, out _, out double zoomEnd);

            return zoomEnd;
        }

        /// <summary>
        /// Mirror of SetZoomStart: the current start is held and only the end moves.
        /// </summary>
        private void SetZoomEnd(double zoomEnd)
        {
            EnsureIsZoomable();

            GetAxisLimits(out double axisStart, out double axisEnd);

            double currentZoomStart = GetZoomStart();
            double newZoomFactor = ZoomPanUtils.CalculateZoomFactor(axisStart, axisEnd, currentZoomStart, zoomEnd);
            double newPanFactor = ZoomPanUtils.CalculatePanFactor(axisStart, axisEnd, currentZoomStart, zoomEnd);

            _zoomCommand.SetZoomAndPan(_zoomPanIdentifier, newZoomFactor, newPanFactor);
        }

        private double GetZoomCenter()
        {
            double zoomFactor = GetZoomFactor();
            double panFactor = GetPanFactor();

            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(_referenceAxis.Start.Value, _referenceAxis.End.Value,
                                                                   zoomFactor, panFactor, out double zoomStart, out double zoomEnd);

            // Midpoint of the window: start 2 and end 6 give 2 + 4 / 2 = 4.
            double zoomedRange = zoomEnd - zoomStart;
            return zoomStart + (zoomedRange / 2);
        }

        /// <summary>
        /// Lowest center that keeps the whole window inside the axis: an axis from 0 to 10 at zoom
        /// 2 gives a window of 5, so the center cannot go below 2.5.
        /// </summary>
        private double GetZoomCenterLowerBoundary()
        {
            double axisStart = _referenceAxis.Start.Value;
            double axisRange = _referenceAxis.End.Value - axisStart;

            double zoomFactor = GetZoomFactor();
            double zoomedRange = axisRange / zoomFactor;

            return axisStart + (zoomedRange / 2);
        }

        /// <summary>
        /// Highest center, by the same rule: an axis from 0 to 10 at zoom 2 gives 10 - 2.5 = 7.5,
        /// and at zoom 1 both boundaries meet at the axis midpoint 5.
        /// </summary>
        private double GetZoomCenterUpperBoundary()
        {
            double axisStart = _referenceAxis.Start.Value;
            double axisEnd = _referenceAxis.End.Value;
            double axisRange = axisEnd - axisStart;

            double zoomFactor = GetZoomFactor();
            double zoomedRange = axisRange / zoomFactor;

            return axisEnd - (zoomedRange / 2);
        }

        /// <summary>
        /// Moves the window without resizing it: the current zoom factor is sent again unchanged,
        /// and only a new pan factor is derived from the requested center.
        /// </summary>
        private void SetZoomCenter(double zoomCenter)
        {
            EnsureIsZoomable();

            GetAxisLimits(out double axisStart, out double axisEnd);

            double currentZoomFactor = ReferenceZoomPan.ZoomFactor.Value;
            double newPanFactor = ZoomPanUtils.GetPanFromCenter(currentZoomFactor, zoomCenter, axisStart, axisEnd);

            _zoomCommand.SetZoomAndPan(_zoomPanIdentifier, currentZoomFactor, newPanFactor);
        }

        /// <summary>
        /// Creates <see cref="IsLockable"/>.
        /// </summary>
        /// <returns> <see cref="IsLockable"/>. </returns>
        [ExcludeFromCodeCoverage]
        private IValueProperty<bool> CreateIsLockableProperty()
        {
            // A fixed true value that nothing in this class changes; the value and its wrapping
            // property are both registered for disposal.
            ObservableValue<bool> isLockable =
                ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(ownerName: nameof(CreateIsLockableProperty)).
                SetValue(true).
                BuildResult(nameof(IsLockable));
            _disposables.Add(isLockable);

            ValueProperty<bool> property =
                PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(ownerName: nameof(CreateIsLockableProperty)).
                SetSourceValue(isLockable).
                BuildResult(nameof(IsLockable));
            _disposables.Add(property);

            return property;
        }

        /// <summary>
        /// Creates <see cref="IsZoomable"/>.
        /// </summary>
        /// <returns> <see cref="IsZoomable"/>. </returns>
        [ExcludeFromCodeCoverage]
        private IValueProperty<bool> CreateIsZoomableProperty()
        {
            // Wraps the source's IsZoomable directly, so it follows the source without a trigger;
            // only the wrapper is disposed here.
            ValueProperty<bool> property =
                PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(ownerName: nameof(CreateIsZoomableProperty)).
                SetSourceValue(ReferenceZoomPan.IsZoomable).
                BuildResult(nameof(IsZoomable));
            _disposables.Add(property);

            return property;
        }

        /// <summary>
        /// Creates <see cref="ZoomStart"/>.
        /// </summary>
        /// <returns> <see cref="ZoomStart"/>. </returns>
        [ExcludeFromCodeCoverage]
        private INumericProperty<double> CreateZoomStartProperty(out BoundedValue<double> zoomStartBoundedValue)
        {
            // The axis start unit decides below which presentation units are offered.
            UnitType axisUnitType = _referenceAxis.Start.Unit;

            // Reads come from GetZoomStart and edits go to SetZoomStart. The value reports
            // read-only whenever the source is not zoomable, and its bounds are the live axis
            // start and end.
            zoomStartBoundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(ownerName: nameof(CreateZoomStartProperty)).
                SetValue(getterMethod: GetZoomStart, setterMethod: SetZoomStart).
                SetReadOnly(() => ReferenceZoomPan.IsZoomable.Value == false).
                SetUnitType(axisUnitType).
                SetDelegatedBoundary(minimumGetter: () => _referenceAxis.Start.Value, maximumGetter: () => _referenceAxis.End.Value).
                BuildResult(nameof(ZoomStart));

            _disposables.Add(zoomStartBoundedValue);

            NumericProperty<double> property;
            // Distance axes use the unit currently chosen in Units.Instance.DistanceUnitType, with
            // parameters for micrometers and millimeters; any other unit is shown in the axis unit
            // itself.
            if (UnitUtils.GetUnitTypeCategory(axisUnitType) == UnitCategory.Distance)
            {
                property =
                    PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreateZoomStartProperty)).
                    SetSourceValue(zoomStartBoundedValue).
                    SetUnit(Units.Instance.DistanceUnitType.ChoiceValue).
                    AddUnitParameters(UnitType.Micrometer, new[] { 0.01, 0.1, 1.0, 10.0 }, 0.1, 2).
                    AddUnitParameters(UnitType.Millimeter, new[] { 0.001, 0.01, 0.05, 0.1, 1.0 }, 0.01, 3).
                    BuildResult(nameof(ZoomStart));
            }
            else
            {
                property =
                    PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreateZoomStartProperty)).
                    SetSourceValue(zoomStartBoundedValue).
                    SetUnit(axisUnitType).
                    AddUnitParameters(axisUnitType, new[] { 1.0, 10.0 }, 1.0, 0).
                    BuildResult(nameof(ZoomStart));
            }

            _disposables.Add(property);

            return property;
        }

        /// <summary>
        /// Creates <see cref="ZoomEnd"/>.
        /// </summary>
        /// <returns> <see cref="ZoomEnd"/>. </returns>
        [ExcludeFromCodeCoverage]
        private INumericProperty<double> CreateZoomEndProperty(out BoundedValue<double> zoomEndBoundedValue)
        {
            // Built like ZoomStart, but the unit is taken from the axis end.
            UnitType axisUnitType = _referenceAxis.End.Unit;

            zoomEndBoundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(ownerName: nameof(CreateZoomEndProperty)).
                SetValue(getterMethod: GetZoomEnd, setterMethod: SetZoomEnd).
                SetReadOnly(() => ReferenceZoomPan.IsZoomable.Value == false).
                SetUnitType(axisUnitType).
                SetDelegatedBoundary(minimumGetter: () => _referenceAxis.Start.Value, maximumGetter: () => _referenceAxis.End.Value).
                BuildResult(nameof(ZoomEnd));

            _disposables.Add(zoomEndBoundedValue);

            NumericProperty<double> property;
            if (UnitUtils.GetUnitTypeCategory(axisUnitType) == UnitCategory.Distance)
            {
                property =
                    PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreateZoomEndProperty)).
                    SetSourceValue(zoomEndBoundedValue).
                    SetUnit(Units.Instance.DistanceUnitType.ChoiceValue).
                    AddUnitParameters(UnitType.Micrometer, new[] { 0.01, 0.1, 1.0, 10.0 }, 0.1, 2).
                    AddUnitParameters(UnitType.Millimeter, new[] { 0.001, 0.01, 0.05, 0.1, 1.0 }, 0.01, 3).
                    BuildResult(nameof(ZoomEnd));
                _disposables.Add(property);
            }
            else
            {
                property =
                    PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreateZoomEndProperty)).
                    SetSourceValue(zoomEndBoundedValue).
                    SetUnit(axisUnitType).
                    AddUnitParameters(axisUnitType, new[] { 1.0, 10.0 }, 1.0, 0).
                    BuildResult(nameof(ZoomEnd));
                _disposables.Add(property);
            }

            return property;
        }

        /// <summary>
        /// Creates <see cref="ZoomCenter"/>.
        /// </summary>
        /// <returns> <see cref="ZoomCenter"/>. </returns>
        [ExcludeFromCodeCoverage]
        private INumericProperty<double> CreateZoomCenterProperty(out BoundedValue<double> zoomCenterBoundedValue)
        {
            // Bounded by the center boundaries rather than the axis limits, so the allowed range
            // narrows as zoom grows: on an axis from 0 to 10, zoom 2 allows 2.5 to 7.5 and zoom 4
            // allows 1.25 to 8.75.
            zoomCenterBoundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(ownerName: nameof(CreateZoomCenterProperty)).
                SetValue(getterMethod: GetZoomCenter, setterMethod: SetZoomCenter).
                SetReadOnly(() => ReferenceZoomPan.IsZoomable.Value == false).
                SetUnitType(_referenceAxis.Start.Unit).
                SetDelegatedBoundary(minimumGetter: GetZoomCenterLowerBoundary, maximumGetter: GetZoomCenterUpperBoundary).
                BuildResult(nameof(ZoomCenter));

            _disposables.Add(zoomCenterBoundedValue);

            UnitCategory axisUnitCategory = UnitUtils.GetUnitTypeCategory(_referenceAxis.Start.Unit);
            NumericProperty<double> property =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(ownerName: nameof(CreateZoomCenterProperty)).
                SetSourceValue(zoomCenterBoundedValue).
                TrySetObservableModelUnit(axisUnitCategory, _referenceAxis.Start.Unit).
                BuildResult(nameof(ZoomCenter));
            _disposables.Add(property);

            return property;
        }

        /// <summary>
        /// Subscribes to events from the reference zoom pan
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void SubscribeToReferenceZoomPanEvents()
        {
            // Both factor triggers call one handler because start, end and center each depend on
            // both factors; the trigger arguments are not used.
            PropertyChangeActionTrigger panFactorTrigger =
                new PropertyChangeActionTrigger(ReferenceZoomPan.ZoomFactor, nameof(IObservableValue<double>.Value),
                                                panFactor => HandleZoomOrPanFactorChanged());
            _disposables.Add(panFactorTrigger);

            PropertyChangeActionTrigger zoomFactorTrigger =
                new PropertyChangeActionTrigger(ReferenceZoomPan.PanFactor, nameof(IObservableValue<double>.Value),
                                                zoomFactor => HandleZoomOrPanFactorChanged());
            _disposables.Add(zoomFactorTrigger);

            PropertyChangeActionTrigger isZoomableTrigger =
                new PropertyChangeActionTrigger(ReferenceZoomPan.IsZoomable, nameof(IObservableValue<bool>.Value),
                                                isZoomable => HandleIsZoomableChanged());
            _disposables.Add(isZoomableTrigger);
        }

        /// <summary>
        /// These values are computed by their getters, so observers learn of new factors only
        /// through these explicit notifications.
        /// </summary>
        private void HandleZoomOrPanFactorChanged()
        {
            _zoomStartBoundedValue.NotifyValuePropertyChanged();
            _zoomEndBoundedValue.NotifyValuePropertyChanged();
            _zoomCenterBoundedValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Read-only state is computed from IsZoomable by a delegate, so each change has to be
        /// announced for observers to evaluate it again.
        /// </summary>
        private void HandleIsZoomableChanged()
        {
            _zoomStartBoundedValue.NotifyReadOnlyPropertyChanged();
            _zoomEndBoundedValue.NotifyReadOnlyPropertyChanged();
            _zoomCenterBoundedValue.NotifyReadOnlyPropertyChanged();
        }

        #endregion
    }
}
