/*
 * Builds the scan-plan view configuration for one specimen. It exposes six millimetre axis
 * properties (depth, index and scan, each with a start and a range) taken from the specimen's
 * dimensions with a 10% margin on each side. It also exposes a probe-solids selector kept in step
 * with a probe assembly selector, TFM zone-of-influence amplitude axis properties, and one
 * formation visualization per group. Each axis is served through a long-lived decorator whose
 * source property is rebuilt on every read and whenever the part type changes; the part type
 * chooses which dimension feeds each axis. Change triggers keep each rebuilt property's value and
 * unit following its dimension, and Dispose stops them along with the other listeners.
 */
using System;
using System.Collections.Specialized;
using Minoza.Model.Specimen;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display;
using BaseUtil.Net.Utilities;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value;
using BaseUtil.Net.Math;
using Minoza.Model.Display.Palette;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.Layout.Scans
{
    internal class ScanPlanScanConfiguration : IScanPlanConfiguration, IScanConfiguration, IDisposable
    {
        /// <summary>
        /// Resolution in millimetres, used both to round computed axis values and as the fixed
        /// resolution of the bounded values behind them.
        /// </summary>
        private const double DistanceResolution = 1e-10;

        /// <summary>
        /// Specimen whose part type and dimensions drive all six axis properties and the scan
        /// orientation.
        /// </summary>
        private readonly ISpecimen _specimen;

        /// <summary>
        /// Groups source; its current selection becomes CurrentGroup and its contents define the
        /// formation visualization entries.
        /// </summary>
        private readonly IInternalGroups _groups;



        /// <summary>
        /// Each trigger collection holds the value and unit listeners of the most recently built
        /// property for one axis. It is stopped before that axis is rebuilt and again on Dispose,
        /// and stays null until the matching getter first runs.
        /// </summary>
        private PropertyChangedActionTriggerCollection _depthStartTrigger;

        private PropertyChangedActionTriggerCollection _depthRangeTrigger;

        private PropertyChangedActionTriggerCollection _indexStartTrigger;

        private PropertyChangedActionTriggerCollection _indexRangeTrigger;

        private PropertyChangedActionTriggerCollection _scanStartTrigger;

        private PropertyChangedActionTriggerCollection _scanRangeTrigger;

        /// <summary>
        /// Listens to the specimen part type so all six axes can be rebuilt against the new part's
        /// dimensions.
        /// </summary>
        private readonly PropertyChangeActionTrigger _specimenPartTypeListener;



        /// <summary>
        /// One decorator per axis, created on first access and then kept; rebuilds only swap its
        /// source, so consumers holding the decorator keep a stable reference.
        /// </summary>
        private NumericPropertyDecorator<double> _depthStartDecorator;

        private NumericPropertyDecorator<double> _depthRangeDecorator;

        private NumericPropertyDecorator<double> _indexStartDecorator;

        private NumericPropertyDecorator<double> _indexRangeDecorator;

        private NumericPropertyDecorator<double> _scanStartDecorator;

        private NumericPropertyDecorator<double> _scanRangeDecorator;

        /// <summary>
        /// Shared by all six decorators and taken during part type changes, so the six source swaps
        /// happen inside one locked scope.
        /// </summary>
        private readonly NotificationLock _decoratorNotificationLock;



        /// <summary>
        /// Keyed by group ID, with one visualization per group in _groups.
        /// </summary>
        private readonly ObservableDictionary<uint, IFormationVisualization> _formationVisualization;

        private readonly IChoiceProperty<IProbeSolids> _probeSolidsSelector;

        /// <summary>
        /// Converts the probe assembly selector's choices into probe solids and supplies the
        /// available items of _probeSolidsSelector.
        /// </summary>
        private readonly ChoicePropertySynchronizer<IProbeSolids, IProbeAssembly> _probeSolidsSynchronizer;

        private readonly IDisplaySettings _displaySettings;


        private PartType PartType { get { return _specimen.PartType.Value; } }

        public ISpecimen Specimen { get { return _specimen; } }

        /// <summary>
        /// Each read rebuilds the axis's underlying property and returns the same decorator
        /// instance.
        /// </summary>
        public INumericProperty<double> DepthAxisStart { get { return GetDepthAxisStart(); } }

        public INumericProperty<double> DepthAxisRange { get { return GetDepthAxisRange(); } }

        public INumericProperty<double> IndexAxisStart { get { return GetIndexAxisStart(); } }

        public INumericProperty<double> IndexAxisRange { get { return GetIndexAxisRange(); } }

        public INumericProperty<double> ScanAxisStart { get { return GetScanAxisStart(); } }

        public INumericProperty<double> ScanAxisRange { get { return GetScanAxisRange(); } }

        public IChoiceProperty<IProbeSolids> ProbeSolidsSelector { get { return _probeSolidsSelector; } }

        public IObservableReadOnlyDictionary<uint, IFormationVisualization> FormationVisualization { get { return _formationVisualization; } }

        public IChoiceProperty<IContext> CurrentContext { get; }

        public IChoiceProperty<IGroup> CurrentGroup { get; }

        /// <summary>
        /// Computed on each read from the current part type; see GetScanOrientation.
        /// </summary>
        public ScanOrientation ScanOrientation { get { return GetScanOrientation(); } }

        public IValueProperty<bool> IsGroupProbeVisualizationModeCurrent { get; }

        public INumericProperty<double> TFMZoneOfInfluenceAmplitudeAxisStart { get; }

        public INumericProperty<double> TFMZoneOfInfluenceAmplitudeAxisRange { get; }

        public IPalettes TFMZoneOfInfluenceAmplitudePalettes { get; }

        public IPalettesState PalettesState { get { return null; } }

        public IPalettes Palettes { get { return null; } }

        /// <summary>
        /// Order matters here: the probe solids value source reads its available items from the
        /// synchronizer, so the synchronizer must exist first, and Bind runs only after the
        /// selector is built.
        /// </summary>
        public ScanPlanScanConfiguration(ISpecimen specimen, IChoiceProperty<IProbeAssembly> probeAssemblySelector, IInternalGroups groups, IValueProperty<bool> isGroupProbeVisualizationModeCurrent, IPalettes tfmZoneOfInfluenceAmplitudePalettes, IDisplaySettings displaySettings)
        {
            specimen.ThrowIfNull();
            probeAssemblySelector.ThrowIfNull();
            groups.ThrowIfNull();
            tfmZoneOfInfluenceAmplitudePalettes.ThrowIfNull();


            _specimen = specimen;
            _groups = groups;
            _displaySettings = displaySettings;
            CurrentGroup = groups.CurrentSelection;
            IsGroupProbeVisualizationModeCurrent = isGroupProbeVisualizationModeCurrent;
            TFMZoneOfInfluenceAmplitudePalettes = tfmZoneOfInfluenceAmplitudePalettes;


            // A separate lock instance wrapping the pool's shared notification lock; Decorate
            // hands it to every decorator.
            _decoratorNotificationLock = new NotificationLock(PropertyBuilderPool.Instance.NotificationLock);

            _formationVisualization = new ObservableDictionary<uint, IFormationVisualization>();

            _specimenPartTypeListener = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_specimen.PartType, OnSpecimenPartTypeChanged);

            _probeSolidsSynchronizer = new ChoicePropertySynchronizer<IProbeSolids, IProbeAssembly>(probeAssemblySelector, new ProbeAssemblyToProbeSolidsConverter());

            // The selector starts with nothing chosen (null), and it cannot edit its available
            // items itself; they come from the synchronizer.
            ChoiceValue<IProbeSolids> probeSolidsSelectorValueSource = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<IProbeSolids>(DiagnosticSingleton.HandlePropertyLogging).SetAvailableItemsExternalReadOnly(_probeSolidsSynchronizer.AvailableItems).SetValue(null).BuildResult();

            _probeSolidsSelector = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<IProbeSolids>(DiagnosticSingleton.HandlePropertyLogging).SetSourceValue(probeSolidsSelectorValueSource).BuildResult();


            // The amplitude axis start is capped at a maximum of 0 dB and starts at 0 dB.
            BoundedValue<double> axisStartValueSource = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetMaximumBoundary(0).SetUnitType(UnitType.Decibel).SetValue(0).BuildResult();
            TFMZoneOfInfluenceAmplitudeAxisStart = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetUnit(UnitType.Decibel).SetSourceValue(axisStartValueSource).BuildResult();


            // A minimum of double.Epsilon keeps the amplitude range strictly above zero; it starts
            // at 15 dB.
            BoundedValue<double> axisRangeValueSource = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetMinimumBoundary(double.Epsilon).SetUnitType(UnitType.Decibel).SetValue(15).BuildResult();
            TFMZoneOfInfluenceAmplitudeAxisRange = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetUnit(UnitType.Decibel).SetSourceValue(axisRangeValueSource).BuildResult();


            _probeSolidsSynchronizer.Bind(_probeSolidsSelector);

            // Filled once here; afterwards OnGroupsCollectionChanged rebuilds it.
            InitializeFormationVisualization();

            _groups.CollectionChanged += OnGroupsCollectionChanged;
        }

        public void Dispose()
        {
            // Visualizations are disposed before the dictionary is cleared, then the groups
            // subscription is removed so no rebuild can follow.
            ClearFormationVisualization();
            _groups.CollectionChanged -= OnGroupsCollectionChanged;
            _specimenPartTypeListener.Dispose();
            _probeSolidsSynchronizer.Dispose();
            // Null-conditional because a trigger collection exists only if its axis getter has run
            // at least once.
            _depthStartTrigger?.StopAllListening();
            _depthRangeTrigger?.StopAllListening();
            _indexStartTrigger?.StopAllListening();
            _indexRangeTrigger?.StopAllListening();
            _scanStartTrigger?.StopAllListening();
            _scanRangeTrigger?.StopAllListening();
        }

        /// <param name="groupIdentifier">Group id.</param>
        /// <param name="group">Out group.</param>
        public bool TryGetGroupByID(uint groupIdentifier, out IGroup group)
        {
            // Lookup is delegated to the groups collection, so both the result and the out value
            // come from its TryGetById.
            return _groups.TryGetById(groupIdentifier, out group);
        }

        private void OnSpecimenPartTypeChanged(PartType partType)
        {
            // Rebuilds all six axes inside the shared decorator lock. The return values are
            // dropped because each rebuild swaps its decorator's source as a side effect.
            using (_decoratorNotificationLock.GetLockedScope())
            {
                GetDepthAxisStart();
                GetDepthAxisRange();
                GetIndexAxisStart();
                GetIndexAxisRange();
                GetScanAxisStart();
                GetScanAxisRange();
            }
        }

        /// <summary>
        /// Start is the start offset plus -10% of the depth dimension; for a plate 20 mm thick: 0 +
        /// 20 × -0.1 = -2 mm.
        /// </summary>
        private INumericProperty<double> GetDepthAxisStart()
        {
            Func<double> startGetterInMillimeter;
            INumericProperty<double> source = ChoosePartDepthStartAndRange(out startGetterInMillimeter);

            // The old listeners are stopped before the new property replaces them, so the
            // discarded property no longer reacts to source changes.
            _depthStartTrigger?.StopAllListening();
            var property = CreateProperty(startGetterInMillimeter, source, -0.1, "DepthAxisStart", out _depthStartTrigger);
            return Decorate(ref _depthStartDecorator, property);
        }

        /// <summary>
        /// The dimension is passed as both start and range, giving dimension × 1.2. A 20 mm
        /// thickness gives 20 + 20 × 0.2 = 24 mm, so with the -2 mm start the axis covers -2 to 22
        /// mm, a 10% margin on each side.
        /// </summary>
        private INumericProperty<double> GetDepthAxisRange()
        {
            Func<double> startGetterInMillimeter;
            INumericProperty<double> source = ChoosePartDepthStartAndRange(out startGetterInMillimeter);

            _depthRangeTrigger?.StopAllListening();
            var property = CreateProperty(source, source, 0.2, "DepthAxisRange", out _depthRangeTrigger);
            return Decorate(ref _depthRangeDecorator, property);
        }

        /// <summary>
        /// Depth starts at 0 mm for each part type. The dimension is the plate thickness; for a
        /// pipe, its thickness when the pipe is treated as a plate and its outer diameter
        /// otherwise; for a bar, its diameter. Any other part type throws ArgumentException.
        /// </summary>
        private INumericProperty<double> ChoosePartDepthStartAndRange(out Func<double> startGetterInMillimeter)
        {
            switch (PartType)
            {
                case PartType.Plate:
                    startGetterInMillimeter = () => 0;
                    return _specimen.Plate.Thickness;

                case PartType.Pipe:
                    if (_specimen.IsPlateForPipe)
                    {
                        startGetterInMillimeter = () => 0;
                        return _specimen.Pipe.Thickness;
                    }
                    else
                    {
                        var source = _specimen.Pipe.OuterDiameter;
                        startGetterInMillimeter = () => 0;
                        return source;
                    }

                case PartType.Bar:
                    var diameter = _specimen.Bar.Diameter;
                    startGetterInMillimeter = () => 0;
                    return diameter;

                default:
                    throw new ArgumentException();
            }
        }

        private INumericProperty<double> GetIndexAxisStart()
        {
            Func<double> startGetterInMillimeter;
            INumericProperty<double> source = ChoosePartIndexStartAndRange(out startGetterInMillimeter);

            _indexStartTrigger?.StopAllListening();
            var property = CreateProperty(startGetterInMillimeter, source, -0.1, "IndexAxisStart", out _indexStartTrigger);
            return Decorate(ref _indexStartDecorator, property);
        }

        private INumericProperty<double> GetIndexAxisRange()
        {
            Func<double> startGetterInMillimeter;
            INumericProperty<double> source = ChoosePartIndexStartAndRange(out startGetterInMillimeter);

            _indexRangeTrigger?.StopAllListening();
            var property = CreateProperty(source, source, 0.2, "IndexAxisRange", out _indexRangeTrigger);
            return Decorate(ref _indexRangeDecorator, property);
        }

        /// <summary>
        /// The index axis is centred on zero: the start getter returns minus half the width or
        /// diameter, converted to millimetres from that property's unit. For a 100 mm plate width
        /// the getter gives -50, the start is -50 + 100 × -0.1 = -60 mm and the range is 120 mm, so
        /// the axis runs from -60 to 60 mm.
        /// </summary>
        private INumericProperty<double> ChoosePartIndexStartAndRange(out Func<double> startGetterInMillimeter)
        {
            switch (PartType)
            {
                case PartType.Plate:
                    var width = _specimen.Plate.Width;
                    // The lambda reads width.Value on each call, so the start follows later width
                    // changes while this property is the decorator's source.
                    startGetterInMillimeter = () => UnitUtils.Convert(-width.Value / 2, width.Unit, UnitType.Millimeter);
                    return width;

                case PartType.Pipe:
                    var outerDiameter = _specimen.Pipe.OuterDiameter;
                    startGetterInMillimeter = () => UnitUtils.Convert(-outerDiameter.Value / 2, outerDiameter.Unit, UnitType.Millimeter);
                    return outerDiameter;

                case PartType.Bar:
                    var diameter = _specimen.Bar.Diameter;
                    startGetterInMillimeter = () => UnitUtils.Convert(-diameter.Value / 2, diameter.Unit, UnitType.Millimeter);
                    return diameter;

                default:
                    throw new ArgumentException();
            }
        }

        private INumericProperty<double> GetScanAxisStart()
        {
            Func<double> startGetterInMillimeter;
            INumericProperty<double> source = ChoosePartScanStartAndRange(out startGetterInMillimeter);

            _scanStartTrigger?.StopAllListening();
            var property = CreateProperty(startGetterInMillimeter, source, -0.1, "ScanAxisStart", out _scanStartTrigger);
            return Decorate(ref _scanStartDecorator, property);
        }

        private INumericProperty<double> GetScanAxisRange()
        {
            Func<double> startGetterInMillimeter;
            INumericProperty<double> source = ChoosePartScanStartAndRange(out startGetterInMillimeter);

            _scanRangeTrigger?.StopAllListening();
            var property = CreateProperty(source, source, 0.2, "ScanAxisRange", out _scanRangeTrigger);
            return Decorate(ref _scanRangeDecorator, property);
        }

        /// <summary>
        /// The scan axis is centred on zero along the part's length for plate, pipe and bar; other
        /// part types throw ArgumentException.
        /// </summary>
        private INumericProperty<double> ChoosePartScanStartAndRange(out Func<double> startGetterInMillimeter)
        {
            switch (PartType)
            {
                case PartType.Plate:
                    var plateLength = _specimen.Plate.Length;
                    startGetterInMillimeter = () => UnitUtils.Convert(-plateLength.Value / 2, plateLength.Unit, UnitType.Millimeter);
                    return plateLength;

                case PartType.Pipe:
                    var pipeLength = _specimen.Pipe.Length;
                    startGetterInMillimeter = () => UnitUtils.Convert(-pipeLength.Value / 2, pipeLength.Unit, UnitType.Millimeter);
                    return pipeLength;

                case PartType.Bar:
                    var barLength = _specimen.Bar.Length;
                    startGetterInMillimeter = () => UnitUtils.Convert(-barLength.Value / 2, barLength.Unit, UnitType.Millimeter);
                    return barLength;

                default:
                    throw new ArgumentException();
            }
        }
        
        /// <summary>
        /// The first call creates the decorator and stores it through the ref field; later calls
        /// keep that instance and swap its source.
        /// </summary>
        private INumericProperty<double> Decorate(ref NumericPropertyDecorator<double> decorator, INumericProperty<double> source)
        {
            if (decorator == null)
            {
                decorator = new NumericPropertyDecorator<double>(source, _decoratorNotificationLock);
            }
            else
            {
                decorator.SwapSource(source);
            }
            
            return decorator;
        }

        /// <summary>
        /// Converts from the property's current unit; for example 1 inch gives 25.4 mm.
        /// </summary>
        private double GetValueInMillimeter(INumericProperty<double> property)
        {
            return UnitUtils.Convert(property.Value, property.Unit, UnitType.Millimeter);
        }

        /// <summary>
        /// Overload used for range axes: the start is read from a property, and the value is start
        /// mm + range mm × percentageOffset, rounded to DistanceResolution.
        /// </summary>
        private INumericProperty<double> CreateProperty(INumericProperty<double> startProperty, INumericProperty<double> rangeProperty, double percentageOffset, string propertyName, out PropertyChangedActionTriggerCollection actionTrigger)
        {
            var property = CreateProperty(rangeProperty, () => Rounding.RoundToResolution(GetValueInMillimeter(startProperty) + GetValueInMillimeter(rangeProperty) * percentageOffset, DistanceResolution), propertyName, out actionTrigger);
            return property;
        }

        /// <summary>
        /// Overload used for start axes: the start comes from a getter that already returns
        /// millimetres.
        /// </summary>
        private INumericProperty<double> CreateProperty(Func<double> valueGetterInMillimeter, INumericProperty<double> rangeProperty, double percentageOffset, string propertyName, out PropertyChangedActionTriggerCollection actionTrigger)
        {
            var property = CreateProperty(rangeProperty, () => Rounding.RoundToResolution(valueGetterInMillimeter.Invoke() + GetValueInMillimeter(rangeProperty) * percentageOffset, DistanceResolution), propertyName, out actionTrigger);
            return property;
        }

        /// <summary>
        /// The value is computed by the getter in millimetres and is read-only, while the resulting
        /// property takes the source's unit. The value trigger raises the bounded value's change
        /// notification whenever the source value changes, and the unit trigger keeps the
        /// property's unit matching the source's.
        /// </summary>
        private INumericProperty<double> CreateProperty(INumericProperty<double> sourceProperty, Func<double> getterInMillimeter, string propertyName, out PropertyChangedActionTriggerCollection actionTriggers)
        {
            Action<string> logAction = DiagnosticSingleton.HandlePropertyLogging;
            // Names get "_Value" and "_Property" suffixes, such as DepthAxisStart_Value.
            var bounded = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(logAction).SetValue(getterInMillimeter).SetFixedResolution(DistanceResolution).SetReadOnly(true).SetUnitType(UnitType.Millimeter).BuildResult(propertyName + "_Value");
            var numericProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(logAction).SetSourceValue(bounded).SetUnit(sourceProperty.Unit).BuildResult(propertyName + "_Property");

            PropertyChangeActionTrigger valueTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(sourceProperty, delegate (double sourceValue)
            {
                bounded.NotifyValuePropertyChanged();
            });

            PropertyChangeActionTrigger unitTrigger = PropertyChangeActionTriggerFactory.CreateUnitActionTrigger(sourceProperty, delegate (UnitType unit)
            {
                numericProperty.Unit = unit;
            });

            // The caller stores these so they can be stopped at the next rebuild or on Dispose.
            actionTriggers = new PropertyChangedActionTriggerCollection { valueTrigger, unitTrigger };
            return numericProperty;
        }

        /// <summary>
        /// A plate always gives Radial; pipe and bar read their own ScanOrientation property; other
        /// part types throw NotSupportedException.
        /// </summary>
        private ScanOrientation GetScanOrientation()
        {
            switch (_specimen.PartType.Value)
            {
                case PartType.Plate:
                    return ScanOrientation.Radial;
                case PartType.Pipe:
                    return _specimen.Pipe.ScanOrientation.Value;
                case PartType.Bar:
                    return _specimen.Bar.ScanOrientation.Value;
                default:
                    throw new NotSupportedException("Invalid part type");
            }
        }

        private void InitializeFormationVisualization()
        {
            // Each group contributes one entry under its ID.
            foreach (IInternalGroup group in _groups)
            {
                _formationVisualization.Add(group.ID, new FormationVisualization(group, true));
            }
        }

        private void ClearFormationVisualization()
        {
            // The as-cast skips entries that are not FormationVisualization; Clear then removes
            // those without disposing them.
            foreach (var visualization in _formationVisualization.Values)
            {
                (visualization as FormationVisualization)?.Dispose();
            }

            _formationVisualization.Clear();
        }

        /// <summary>
        /// Any change, even a single add, disposes and recreates every visualization rather than
        /// updating only the affected group.
        /// </summary>
        private void OnGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            ClearFormationVisualization();
            InitializeFormationVisualization();
        }
    }
}
