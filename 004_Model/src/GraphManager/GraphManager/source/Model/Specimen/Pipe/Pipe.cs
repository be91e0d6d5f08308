/*
 * Wraps a business pipe specimen in presentation properties: each dimension is bound to its
 * business value with metric-centimetre and imperial-inch increment sets, scan orientation goes
 * through an enum converter, and an optional weld model exists only while the pipe has a weld. The
 * constructor validates its inputs, builds every property, then subscribes to the business shape
 * and has-weld notifications. UpdateBusinessReference rebinds all properties to a replacement
 * specimen and reconciles the weld model against it. Shape changes, weld toggles and weld
 * configuration changes are all forwarded through ConfigurationChanged. ApplySetup and
 * ExtractSetup carry weld setup in and out, falling back to a stored copy when there is no weld.
 */
using System;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;

namespace Minoza.Model.Specimen
{
    public sealed class Pipe : IPipe, IDisposable
    {
        #region Constants
        /// <summary>
        /// Full circle in degrees; OnShapeChanged converts it into the angular opening's current
        /// unit before assigning it.
        /// </summary>
        private const double CircumferentialAngleOpening = 360;
        /// <summary>
        /// Template applied to the weld each time the business has-weld flag changes value.
        /// </summary>
        internal const WeldTemplateType DefaultWeldTemplateType = WeldTemplateType.V;
        #endregion

        #region Fields
        /// <summary>
        /// Kept only to hand to every Weld this pipe creates.
        /// </summary>
        private readonly INotificationLock _notificationLock;

        private readonly NumericProperty<double> _innerRadius;
        private readonly NumericProperty<double> _outerRadius;
        /// <summary>
        /// Bound to the business outer radius, not to a separate value; a doubling converter turns
        /// it into a diameter.
        /// </summary>
        private readonly NumericProperty<double> _outerDiameter;
        private readonly NumericProperty<double> _thickness;
        private readonly NumericProperty<double> _length;
        private readonly NumericProperty<double> _angularOpening;
        private readonly ConvertibleChoiceProperty<BusinessCore.Specimen.ScanOrientation, ScanOrientation> _scanOrientation;
        /// <summary>
        /// Read-only observable whose getter returns _weld at each read, so replacing _weld and
        /// notifying is enough to refresh _weldProperty.
        /// </summary>
        private readonly ObservableValue<IWeld> _weldValue;
        private readonly ValueProperty<IWeld> _weldProperty;
        /// <summary>
        /// Null whenever the business pipe has no weld; its ConfigurationChanged subscription must
        /// be kept in step with this reference.
        /// </summary>
        private Weld _weld;
        private readonly ValueProperty<bool> _hasWeld;

        /// <summary>
        /// Replaced by UpdateBusinessReference; the Shape and HasWeld subscriptions always belong
        /// to the specimen stored here.
        /// </summary>
        private BusinessCore.Specimen.ISpecimen _businessSpecimen;
        /// <summary>
        /// Last setup received, used when a weld is created later and returned by ExtractSetup when
        /// no weld exists.
        /// </summary>
        private WeldSetup _weldSetup;

        /// <summary>
        /// Owns the built properties and values so Dispose can release them together.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();

        #endregion

        #region Events

        /// <summary>
        /// Raised after a shape change, a change of the has-weld value, or a configuration change
        /// reported by the weld.
        /// </summary>
        internal event Action ConfigurationChanged;
        #endregion

        #region Properties
        public INumericProperty<double> InnerRadius => _innerRadius;
        public INumericProperty<double> OuterRadius => _outerRadius;
        public INumericProperty<double> Thickness => _thickness;
        public INumericProperty<double> Length => _length;
        public INumericProperty<double> AngularOpening => _angularOpening;
        public IChoiceProperty<ScanOrientation> ScanOrientation => _scanOrientation;
        public IValueProperty<bool> HasWeld => _hasWeld;
        public IValueProperty<IWeld> Weld => _weldProperty;
        public IValueProperty<bool> HasCounterbore => null;
        public System.Collections.Generic.IReadOnlyDictionary<CounterboreType, ICounterbore> Counterbores => throw new NotSupportedException();
        public INumericProperty<double> OuterDiameter => _outerDiameter;

        internal BusinessCore.Specimen.ISpecimen BusinessSpecimen => _businessSpecimen;

        #endregion Properties

        #region Constructors and destructor

        /// <summary>
        /// The business specimen and lock are checked before the part type and business pipe, and
        /// setup is checked last. _hasWeld must be built before InitializeWeld because that method
        /// reads _hasWeld.Value to decide whether to create a weld, and RegisterToWeldEvents must
        /// run after it because it only subscribes when _weld is non-null.
        /// </summary>
        public Pipe(BusinessCore.Specimen.ISpecimen businessSpecimen, WeldedPartSetup setup, INotificationLock notificationLock)
        {
            if (businessSpecimen == null) throw new ArgumentNullException(nameof(businessSpecimen));
            if (notificationLock == null) throw new ArgumentNullException(nameof(notificationLock));
            if (businessSpecimen.PartType.Value != BusinessCore.Specimen.PartType.Pipe) throw new ArgumentException("Invalid specimen type.");
            if (businessSpecimen.Pipe == null) throw new ArgumentException("Invalid business pipe.");
            if (setup == null) throw new ArgumentNullException(nameof(setup));

            _notificationLock = notificationLock;

            _businessSpecimen = businessSpecimen;
            _weldSetup = setup.Weld;

            // Increment sets shared by the distance properties; the same metric set serves every
            // distance, while the imperial set differs for thickness and diameter.
            double[] incrementValuesMetric = { 0.01, 0.1, 1, 10 };
            double[] incrementValuesImperial = { 0.001, 0.05, 0.5, 1 };
            // Finer imperial steps (0.125 in at most) for thickness and outer diameter instead of
            // the 1 in top step of the general imperial set.
            double[] incrementValuesImperialThickness = { 0.001, 0.01, 0.05, 0.125 };

            InitializeInnerRadius(out _innerRadius, incrementValuesMetric, incrementValuesImperial);
            InitializeOuterRadius(out _outerRadius, incrementValuesMetric, incrementValuesImperial);
            InitializeThickness(out _thickness, incrementValuesMetric, incrementValuesImperialThickness);
            InitializeOuterDiameter(out _outerDiameter, incrementValuesMetric, incrementValuesImperialThickness);
            InitializeLength(out _length, incrementValuesMetric, incrementValuesImperial);
            InitializeAngularOpening(out _angularOpening);
            InitializeScanOrientation(out _scanOrientation);
            // Built inline rather than through an initializer, so it is added to _disposables only
            // at the end of the constructor.
            _hasWeld = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .Reset()
                .SetSourceValue(businessSpecimen.Pipe.HasWeld)
                .BuildResult($"{nameof(HasWeld)}_Property");
            InitializeWeld(out _weldProperty, out _weldValue);

            RegisterToEvents();
            RegisterToWeldEvents();
            _disposables.Add(_hasWeld);
        }

        /// <summary>
        /// Weld events are removed first while _weld still holds the instance, then the business
        /// subscriptions, and only then are properties released.
        /// </summary>
        public void Dispose()
        {
            UnregisterFromWeldEvents();
            UnregisterFromEvents();
            _disposables.Clear();

            _weld?.Dispose();
            _innerRadius?.Dispose();
            _outerRadius?.Dispose();
            _outerRadius?.Dispose();
            _thickness?.Dispose();
        }
        #endregion Constructors and destructor

        #region Methods

        /// <summary>
        /// Stores the setup so a weld created later starts from it, and pushes it into the current
        /// weld if one exists; setup.Weld is read without a null check.
        /// </summary>
        internal void ApplySetup(WeldedPartSetup setup)
        {
            _weldSetup = setup.Weld;
            _weld?.ApplySetup(setup.Weld);
        }

        /// <summary>
        /// The live weld's state wins over the stored copy; with no weld, the last setup applied or
        /// passed to the constructor is returned unchanged.
        /// </summary>
        internal WeldedPartSetup ExtractSetup()
        {
            WeldSetup weldSetup = _weld != null ? _weld.ExtractSetup() : _weldSetup;

            return new WeldedPartSetup { Weld = weldSetup };
        }

        #region Initialize Properties
        private void InitializeLength(out NumericProperty<double> length, double[] metricIncrements, double[] imperialIncrements)
        {
            // Unit follows the application-wide distance unit choice, with one parameter set for
            // centimetres and one for inches.
            length = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessSpecimen.Pipe.Length)
                .AddUnitParameters(UnitType.Metric_Cm, metricIncrements, 1, 2)
                .AddUnitParameters(UnitType.Imperial_Inch, imperialIncrements, 0.5, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("Length");

            length.UpdateDebugInformation(GetType().FullName, nameof(InitializeLength));
            _disposables.Add(length);
        }

        private void InitializeAngularOpening(out NumericProperty<double> angularOpening)
        {
            // Angular opening is offered only in degrees, with steps of 0.1, 1 and 10.
            double[] incrementValues = { 0.1, 1, 10 };
            angularOpening = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessSpecimen.Pipe.AngularOpening)
                .AddUnitParameters(UnitType.Degree, incrementValues, 1, 1)
                .SetUnit(UnitType.Degree)
                .BuildResult("AngularOpening");

            angularOpening.UpdateDebugInformation(GetType().FullName, nameof(InitializeAngularOpening));
            _disposables.Add(angularOpening);
        }

        private void InitializeOuterRadius(out NumericProperty<double> outerRadius, double[] metricIncrements, double[] imperialIncrements)
        {
            outerRadius = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessSpecimen.Pipe.OuterRadius)
                .AddUnitParameters(UnitType.Metric_Cm, metricIncrements, 1, 2)
                .AddUnitParameters(UnitType.Imperial_Inch, imperialIncrements, 0.5, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("OuterRadius");

            outerRadius.UpdateDebugInformation(GetType().FullName, nameof(InitializeOuterRadius));
            _disposables.Add(outerRadius);
        }

        /// <summary>
        /// Built like outer radius, but it also sets its increments choice to 1 after building, as
        /// Thickness does.
        /// </summary>
        private void InitializeInnerRadius(out NumericProperty<double> innerRadius, double[] metricIncrements, double[] imperialIncrements)
        {
            innerRadius = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessSpecimen.Pipe.InnerRadius)
                .AddUnitParameters(UnitType.Metric_Cm, metricIncrements, 1, 2)
                .AddUnitParameters(UnitType.Imperial_Inch, imperialIncrements, 0.5, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("InnerRadius");

            innerRadius.UpdateDebugInformation(GetType().FullName, nameof(InitializeInnerRadius));

            innerRadius.IncrementsChoice.Value = 1;
            _disposables.Add(innerRadius);
        }

        private void InitializeOuterDiameter(out NumericProperty<double> outerDiameter, double[] metricIncrements, double[] imperialIncrements)
        {
            // Converts between the global distance unit and the business outer radius unit,
            // multiplying by two one way and dividing by two the other, so a 5 cm radius
            // corresponds to a 10 cm diameter and a 12 cm diameter entry to a 6 cm radius.
            var unitConverter = new CustomUnitConverter<double>(Units.Instance.DistanceUnitType.ChoiceValue.Value, _businessSpecimen.Pipe.OuterRadius.Unit, value => value * 2, value => value / 2);

            outerDiameter = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessSpecimen.Pipe.OuterRadius)
                .AddUnitParameters(UnitType.Metric_Cm, metricIncrements, 1, 2)
                .AddUnitParameters(UnitType.Imperial_Inch, imperialIncrements, 0.05, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .SetUnitConverter(unitConverter)
                .BuildResult("OuterDiameter");

            outerDiameter.UpdateDebugInformation(GetType().FullName, nameof(InitializeOuterDiameter));
            _disposables.Add(outerDiameter);
        }

        private void InitializeThickness(out NumericProperty<double> thickness, double[] metricIncrements, double[] imperialIncrements)
        {
            thickness = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessSpecimen.Pipe.Thickness)
                .AddUnitParameters(UnitType.Metric_Cm, metricIncrements, 1, 2)
                .AddUnitParameters(UnitType.Imperial_Inch, imperialIncrements, 0.05, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("Thickness");

            thickness.UpdateDebugInformation(GetType().FullName, nameof(InitializeThickness));
            thickness.IncrementsChoice.Value = 1;

            _disposables.Add(thickness);
        }

        private void InitializeScanOrientation(out ConvertibleChoiceProperty<BusinessCore.Specimen.ScanOrientation, ScanOrientation> scanOrientation)
        {
            // The converter maps the business ScanOrientation enum to the model enum of the same
            // name.
            scanOrientation = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.Specimen.ScanOrientation, ScanOrientation>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessSpecimen.Pipe.ScanOrientation)
                .SetConverter(ModelEnumsConverter.ScanOrientationConverter)
                .BuildResult("ScanOrientation");

            scanOrientation.UpdateDebugInformation(GetType().FullName, nameof(InitializeScanOrientation));
            _disposables.Add(scanOrientation);
        }

        private void InitializeWeld(out ValueProperty<IWeld> weldProperty, out ObservableValue<IWeld> weldValue)
        {
            // A weld is created only when the business has-weld flag is true at construction,
            // using the pipe thickness property and the setup taken from the constructor argument.
            _weld = _hasWeld.Value ? new Weld(_businessSpecimen.Pipe.Weld, _businessSpecimen.Pipe.Thickness, _weldSetup, _notificationLock) : null;
            weldValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<IWeld>()
                .SetReadOnly(true)
                .SetValue(() => _weld)
                .BuildResult();
            weldProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<IWeld>()
                .SetSourceValue(weldValue)
                .BuildResult();

            _disposables.Add(weldValue);
            _disposables.Add(weldProperty);
        }
        #endregion Initialize Properties

        /// <summary>
        /// Toggles editing on every dimension and the scan orientation together; HasWeld and Weld
        /// are left as they are.
        /// </summary>
        internal void SetAvailability(bool isAvailable)
        {
            _innerRadius.IsReadOnly = !isAvailable;
            _outerRadius.IsReadOnly = !isAvailable;
            _outerDiameter.IsReadOnly = !isAvailable;
            _length.IsReadOnly = !isAvailable;
            _angularOpening.IsReadOnly = !isAvailable;
            _thickness.IsReadOnly = !isAvailable;
            _scanOrientation.IsReadOnly = !isAvailable;
        }

        #region Event Handling
        /// <summary>
        /// Only shape and has-weld changes are observed here; dimension edits flow through the
        /// bound properties themselves.
        /// </summary>
        private void RegisterToEvents()
        {
            _businessSpecimen.Pipe.Shape.ValueChanged += OnShapeChanged;
            _businessSpecimen.Pipe.HasWeld.PropertyChanged += OnHasWeldPropertyChanged;
        }

        private void UnregisterFromEvents()
        {
            _businessSpecimen.Pipe.Shape.ValueChanged -= OnShapeChanged;
            _businessSpecimen.Pipe.HasWeld.PropertyChanged -= OnHasWeldPropertyChanged;
        }

        private void RegisterToWeldEvents()
        {
            if (_weld != null)
            {
                _weld.ConfigurationChanged += OnWeldConfigurationChanged;
            }
        }

        private void UnregisterFromWeldEvents()
        {
            if (_weld != null)
            {
                _weld.ConfigurationChanged -= OnWeldConfigurationChanged;
            }
        }

        /// <summary>
        /// Subscriptions are removed from the old specimen before the field is replaced, otherwise
        /// the old Shape and HasWeld would keep calling this pipe and the new ones would be
        /// subscribed twice on RegisterToEvents. Outer diameter is rebound to the new outer radius,
        /// like _outerRadius.
        /// </summary>
        internal void UpdateBusinessReference(BusinessCore.Specimen.ISpecimen businessSpecimen)
        {
            UnregisterFromEvents();

            _businessSpecimen = businessSpecimen;
            _thickness.BoundedValue = businessSpecimen.Pipe.Thickness;
            _innerRadius.BoundedValue = businessSpecimen.Pipe.InnerRadius;
            _outerRadius.BoundedValue = businessSpecimen.Pipe.OuterRadius;
            _outerDiameter.BoundedValue = businessSpecimen.Pipe.OuterRadius;
            _length.BoundedValue = businessSpecimen.Pipe.Length;
            _angularOpening.BoundedValue = businessSpecimen.Pipe.AngularOpening;
            _scanOrientation.ChoiceValue = businessSpecimen.Pipe.ScanOrientation;
            _hasWeld.ObservableValue = businessSpecimen.Pipe.HasWeld;
            UpdateWeld(businessSpecimen);

            RegisterToEvents();
        }

        /// <summary>
        /// The previous weld is disposed before being replaced, and the notification makes
        /// _weldProperty read the new reference through _weldValue's getter.
        /// </summary>
        private void SetWeld(Weld weld)
        {
            _weld?.Dispose();
            _weld = weld;
            _weldValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Decides by the business weld object rather than the HasWeld flag. Both present: the
        /// existing model is retargeted and keeps its subscription. Only the business weld present:
        /// a new model is created from the stored setup and subscribed. No business weld: the model
        /// is unsubscribed and cleared, and SetWeld still notifies even if _weld was already null.
        /// </summary>
        private void UpdateWeld(BusinessCore.Specimen.ISpecimen businessSpecimen)
        {
            if (_weld != null && businessSpecimen.Pipe.Weld != null)
            {
                _weld.UpdateBusinessWeld(businessSpecimen.Pipe.Weld);
                return;
            }
            if (_weld == null && businessSpecimen.Pipe.Weld != null)
            {
                SetWeld(new Weld(businessSpecimen.Pipe.Weld, businessSpecimen.Pipe.Thickness, _weldSetup, _notificationLock));
                RegisterToWeldEvents();
                return;
            }
            UnregisterFromWeldEvents();
            SetWeld(null);
        }

        /// <summary>
        /// In Sector orientation a shape change resets the opening to a full circle, e.g. 360 when
        /// the unit is degrees; ConfigurationChanged is raised for every shape change, whatever the
        /// orientation.
        /// </summary>
        private void OnShapeChanged(object sender, EventArgs e)
        {
            if (_scanOrientation.Value == Minoza.Model.Specimen.ScanOrientation.Sector)
            {
                AngularOpening.Value = UnitUtils.Convert(CircumferentialAngleOpening, UnitType.Degree, AngularOpening.Unit);
            }
            ConfigurationChanged?.Invoke();
        }

        private void OnWeldConfigurationChanged()
        {
            ConfigurationChanged?.Invoke();
        }

        private void OnHasWeldPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property names are ignored so only actual value changes rebuild the weld.
            if (e.PropertyName != "Value")
                return;
            // After reconciling, the template reset applies to the weld that now exists; if the
            // weld was removed, _weld is null and nothing is reset.
            UpdateWeld(BusinessSpecimen);
            _weld?.SetTemplate(DefaultWeldTemplateType);
            ConfigurationChanged?.Invoke();
        }
        #endregion Event Handling

        #endregion Methods
    }
}
