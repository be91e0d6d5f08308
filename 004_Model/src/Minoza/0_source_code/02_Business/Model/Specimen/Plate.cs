/*
 * Presents a business-layer plate specimen as observable model properties: thickness, length,
 * width, a has-weld flag and an optional weld. The constructor checks its inputs, binds each
 * property to the matching business value, creates a weld if the business flag is set, and
 * subscribes to business events. Changes to the business shape or to the HasWeld value, and
 * configuration changes reported by the weld, are all forwarded through ConfigurationChanged. A
 * HasWeld change first creates, rebinds or drops the weld. UpdateBusinessReference moves every
 * binding to a new business specimen. The weld setup is kept here, so a weld created later still
 * gets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.Setup;
using Minoza.Model.Tool;

namespace Minoza.Model.Specimen
{
    public sealed class Plate : IInternalPlate
    {
        private readonly NumericProperty<double> _length;
        private readonly NumericProperty<double> _width;
        /// <summary>
        /// Computed from _weld and read-only; it feeds _weldProperty, so observers of Weld see a
        /// new weld only after SetWeld notifies through this value.
        /// </summary>
        private readonly ObservableValue<IWeld> _weldValue;
        private readonly ValueProperty<IWeld> _weldProperty;
        private Weld _weld;
        private readonly ValueProperty<bool> _hasWeld;
        private BusinessCore.Specimen.ISpecimen _businessSpecimen;
        private readonly INotificationLock _notificationLock;
        /// <summary>
        /// Last applied weld setup. It seeds welds created later and is what ExtractSetup returns
        /// while no weld exists.
        /// </summary>
        private WeldSetup _weldSetup;

        /// <summary>
        /// Raised on a business shape change, on a change of the business HasWeld value (after the
        /// weld is updated) and on a weld configuration change.
        /// </summary>
        internal event Action ConfigurationChanged;

        public NumericProperty<double> InternalThickness { get; }

        public INumericProperty<double> Thickness => InternalThickness;

        public INumericProperty<double> Length => _length;

        public INumericProperty<double> Width => _width;

        public IValueProperty<bool> HasWeld => _hasWeld;

        public IValueProperty<IWeld> Weld => _weldProperty;

        /// <summary>
        /// A plate reports no counterbore flag, and reading Counterbores throws
        /// NotSupportedException.
        /// </summary>
        public IValueProperty<bool> HasCounterbore => null;

        public IReadOnlyDictionary<CounterboreType, ICounterbore> Counterbores => throw new NotSupportedException();

        internal BusinessCore.Specimen.ISpecimen BusinessSpecimen => _businessSpecimen;

        internal const WeldTemplateType DefaultWeldTemplateType = WeldTemplateType.Groove;

        public Plate(BusinessCore.Specimen.ISpecimen businessSpecimen, WeldedPartSetup setup, INotificationLock notificationLock)
        {
            if (businessSpecimen == null)
            {
                throw new ArgumentNullException(nameof(businessSpecimen));
            }

            if (notificationLock == null)
            {
                throw new ArgumentNullException(nameof(notificationLock));
            }

            Contract.EndContractBlock();

            // Every initializer below reads businessSpecimen.Plate, so the specimen must be a
            // plate and carry plate data.
            if (businessSpecimen.PartType.Value != BusinessCore.Specimen.PartType.Plate)
            {
                throw new ArgumentException("Invalid specimen type.");
            }

            if (businessSpecimen.Plate == null)
            {
                throw new ArgumentException("Invalid business plate.");
            }

            if (setup == null)
            {
                throw new ArgumentNullException(nameof(setup));
            }

            _businessSpecimen = businessSpecimen;
            _notificationLock = notificationLock;
            _weldSetup = setup.Weld;

            // Length and width get the metric and imperial arrays. Thickness gets the metric array
            // and the third array, which InitializeThickness uses as its imperial increments.
            var metricIncrements = new[] {0.01, 0.1, 1, 10};
            var imperialIncrements = new[] {0.001, 0.05, 0.5, 1.0};
            var siIncrements = new[] {0.001, 0.01, 0.05, 0.125};
            NumericProperty<double> thickness;
            InitializeThickness(out thickness, metricIncrements, siIncrements);
            InternalThickness = thickness;

            InitializeLength(out _length, metricIncrements, imperialIncrements);
            InitializeWidth(out _width, metricIncrements, imperialIncrements);

            _hasWeld = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                .Reset()
                .SetSourceValue(businessSpecimen.Plate.HasWeld)
                .BuildResult($"{HasWeld}_Property");

            // Must follow _hasWeld and _weldSetup, because InitializeWeld reads _hasWeld.Value and
            // passes the setup to the new weld.
            InitializeWeld(out _weldProperty, out _weldValue);

            RegisterToEvents();
            // Subscribes only if InitializeWeld created a weld.
            RegisterToWeldEvents();
        }

        /// <summary>
        /// The setup must not be null, since setup.Weld is read. It is stored even when no weld
        /// exists, so a weld created later by UpdateWeld receives it.
        /// </summary>
        internal void ApplySetup(WeldedPartSetup setup)
        {
            _weldSetup = setup.Weld;
            _weld?.ApplySetup(setup.Weld);
        }

        internal WeldedPartSetup ExtractSetup()
        {
            // A live weld supplies its own current setup. Otherwise the stored setup is returned
            // unchanged.
            var weldSetup = _weld != null ? _weld.ExtractSetup() : _weldSetup;
            return new WeldedPartSetup {Weld = weldSetup};
        }

        /// <summary>
        /// Disposes the replaced weld and notifies observers of Weld, but does not touch event
        /// subscriptions; callers must subscribe or unsubscribe around it.
        /// </summary>
        private void SetWeld(Weld weld)
        {
            _weld?.Dispose();
            _weld = weld;
            _weldValue.NotifyValuePropertyChanged();
        }

        private void InitializeWidth(out NumericProperty<double> width, IEnumerable<double> metricIncrements,
            IEnumerable<double> imperialIncrements)
        {
            width = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging,
                    nameof(InitializeWidth))
                .SetSourceValue(_businessSpecimen.Plate.Width)
                .AddUnitParameters(UnitType.Metric, metricIncrements, 1.0, 2)
                .AddUnitParameters(UnitType.Imperial, imperialIncrements, 0.5, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("Width");

            width.UpdateDebugInformation(GetType().FullName, nameof(InitializeWidth));
        }

        private void InitializeLength(out NumericProperty<double> length, IEnumerable<double> metricIncrements,
            IEnumerable<double> imperialIncrements)
        {
            length = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging,
                    nameof(InitializeLength))
                .SetSourceValue(_businessSpecimen.Plate.Length)
                .AddUnitParameters(UnitType.Metric, metricIncrements, 1.0, 2)
                .AddUnitParameters(UnitType.Imperial, imperialIncrements, 0.5, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("Length");

            length.UpdateDebugInformation(GetType().FullName, nameof(InitializeLength));
        }

        private void InitializeThickness(out NumericProperty<double> thickness, IEnumerable<double> metricIncrements,
            IEnumerable<double> imperialIncrements)
        {
            thickness = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging,
                    nameof(InitializeThickness))
                .SetSourceValue(_businessSpecimen.Plate.Thickness)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Metric, metricIncrements, 1.0, 2)
                .AddUnitParameters(UnitType.Imperial, imperialIncrements, 0.05, 3)
                .BuildResult("Thickness");

            thickness.UpdateDebugInformation(GetType().FullName, nameof(InitializeThickness));
        }

        private void InitializeWeld(out ValueProperty<IWeld> weldProperty, out ObservableValue<IWeld> weldValue)
        {
            // The weld is built from the business weld, the business plate thickness, the stored
            // weld setup and the shared lock.
            _weld = _hasWeld.Value
                ? new Weld(_businessSpecimen.Plate.Weld, _businessSpecimen.Plate.Thickness, _weldSetup, _notificationLock)
                : null;

            // The value is a getter over the _weld field, so reassigning the field alone does not
            // raise a change.
            weldValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<IWeld>(null, nameof(InitializeWeld))
                .SetReadOnly(true)
                .SetValue(() => _weld, false)
                .BuildResult(null);

            weldProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<IWeld>(null, nameof(InitializeWeld))
                .SetSourceValue(weldValue)
                .BuildResult(null);
        }


        private void RegisterToEvents()
        {
            _businessSpecimen.Plate.Shape.ValueChanged += OnShapeChanged;
            _businessSpecimen.Plate.HasWeld.PropertyChanged += OnHasWeldPropertyChanged;
        }

        private void RegisterToWeldEvents()
        {
            if (_weld != null)
            {
                _weld.ConfigurationChanged += OnWeldConfigurationChanged;
            }
        }

        private void UnregisterFromEvents()
        {
            _businessSpecimen.Plate.Shape.ValueChanged -= OnShapeChanged;
            _businessSpecimen.Plate.HasWeld.PropertyChanged -= OnHasWeldPropertyChanged;
        }

        private void UnregisterFromWeldEvents()
        {
            if (_weld != null)
            {
                _weld.ConfigurationChanged -= OnWeldConfigurationChanged;
            }
        }

        /// <summary>
        /// Old business handlers are removed before the swap, so the previous specimen no longer
        /// calls into this plate. New ones are added after all properties are rebound.
        /// </summary>
        internal void UpdateBusinessReference(BusinessCore.Specimen.ISpecimen businessSpecimen)
        {
            UnregisterFromEvents();

            _businessSpecimen = businessSpecimen;
            InternalThickness.BoundedValue = businessSpecimen.Plate.Thickness;
            _length.BoundedValue = businessSpecimen.Plate.Length;
            _width.BoundedValue = businessSpecimen.Plate.Width;
            _hasWeld.ObservableValue = businessSpecimen.Plate.HasWeld;
            UpdateWeld(businessSpecimen);

            RegisterToEvents();
        }

        /// <summary>
        /// There are three cases. If both a weld and a business weld exist, the weld is rebound. If
        /// there is no weld but a business weld exists, a weld is created and subscribed. If the
        /// business weld is null, any weld is dropped; when both are null, this only repeats the
        /// change notification.
        /// </summary>
        private void UpdateWeld(BusinessCore.Specimen.ISpecimen businessSpecimen)
        {
            if (_weld != null && businessSpecimen.Plate.Weld != null)
            {
                _weld.UpdateBusinessWeld(businessSpecimen.Plate.Weld);
            }
            else if (_weld == null && businessSpecimen.Plate.Weld != null)
            {
                SetWeld(new Weld(businessSpecimen.Plate.Weld, businessSpecimen.Plate.Thickness, _weldSetup, _notificationLock));
                RegisterToWeldEvents();
            }
            else
            {
                // Unsubscribing must come first, because SetWeld disposes the weld and clears
                // _weld.
                UnregisterFromWeldEvents();
                SetWeld(null);
            }
        }

        /// <summary>
        /// Only the three dimensions are locked. HasWeld and the weld keep their own read-only
        /// state.
        /// </summary>
        internal void SetAvailability(bool isAvailable)
        {
            InternalThickness.IsReadOnly = !isAvailable;
            _length.IsReadOnly = !isAvailable;
            _width.IsReadOnly = !isAvailable;
        }

        private void OnShapeChanged(object sender, EventArgs e)
        {
            ConfigurationChanged?.Invoke();
        }

        private void OnWeldConfigurationChanged()
        {
            ConfigurationChanged?.Invoke();
        }

        /// <summary>
        /// Only changes to the observable's Value count; notifications for any other property are
        /// ignored.
        /// </summary>
        private void OnHasWeldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(BaseUtil.Net.Value.IObservableValue<int>.Value))
            {
                return;
            }

            // Reads the current business specimen, so this still works after
            // UpdateBusinessReference has swapped it.
            UpdateWeld(BusinessSpecimen);
            // A weld that is created or kept after the flag change is reset to the Groove
            // template.
            _weld?.SetTemplate(DefaultWeldTemplateType);

            ConfigurationChanged?.Invoke();
        }

        /// <summary>
        /// Releases the bound properties and the weld, then detaches from business and weld events
        /// so they no longer call back into this plate.
        /// </summary>
        public void Dispose()
        {
            InternalThickness.Dispose();
            _hasWeld.Dispose();
            _length.Dispose();
            _width.Dispose();
            _weldProperty?.Dispose();
            _weld?.Dispose();
            _weldValue?.Dispose();

            UnregisterFromEvents();
            UnregisterFromWeldEvents();
        }
    }
}
