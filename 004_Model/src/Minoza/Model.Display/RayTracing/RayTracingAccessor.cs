/*
 * Wraps a business-layer ray tracing accessor and republishes its data in model form. Leg lines
 * and focal points are converted through the current distance unit system, the leg quantity
 * property is built from the business value, and the beam spread is built with a unit-scaled
 * transformation matrix. The constructor fills the lines, focal points and beam spread once before
 * subscribing to business change events. After that, each business change rebuilds the matching
 * local copy as a whole and swaps it in. A unit system change rebuilds lines and focal points,
 * while a distance unit change rebuilds only the beam spread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;

namespace Minoza.Model.Display.RayTracing
{
    /// <summary>
    /// Ray tracing accessor client side.
    /// </summary>
    internal sealed class RayTracingAccessor : IRayTracingAccessor, IDisposable
    {
        private readonly Minoza.BusinessCore.RayTracing.IRayTracingAccessor _rayTracingAccessor;

        /// <summary>
        /// Built with the business LegQuantity as its source value and a single predefined
        /// increment of 1.
        /// </summary>
        private readonly NumericProperty<int> _legQuantity;

        private readonly LocalObservableList<IReadOnlyList<IAScanLeg>> _linesObservable;

        private readonly LocalObservableList<VolumePosition> _focalPoints = new LocalObservableList<VolumePosition>();

        private readonly VolumePositionUnitConverter _volumePositionUnitConverter;

        private readonly UnitSystemConverter _unitSystemConverter;

        /// <summary>
        /// Unit-scale matrix that UpdateBeamSpread runs through the distance converter on each
        /// rebuild, so the beam spread gets a matrix for the current distance unit rather than a
        /// fixed one.
        /// </summary>
        private readonly TransformationMatrix _meterTransformationMatrix = TransformationMatrix.CreateScale(new Vector(1, 1, 1));

        private readonly ObservableValue<IBeamSpread> _beamSpreadValue;

        private readonly ValueProperty<IBeamSpread> _beamSpreadProperty;

        private readonly DistanceTransformationMatrixConverter _distanceMatrixUnitConverter;

        /// <summary>
        /// Last beam spread built by UpdateBeamSpread; null whenever the business beam spread value
        /// is null.
        /// </summary>
        private BeamSpread _modelSpread;

        /// <summary>
        /// Constructs an instance of the RayTracingAccessor class.
        /// </summary>
        internal RayTracingAccessor(Minoza.BusinessCore.RayTracing.IRayTracingAccessor rayTracingAccessor)
        {
            if (rayTracingAccessor == null)
            {
                throw new ArgumentNullException(nameof(rayTracingAccessor));
            }

            _rayTracingAccessor = rayTracingAccessor;

            _legQuantity = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(rayTracingAccessor.LegQuantity)
                .SetIncrementPreDefined(new List<int> { 1 })
                .BuildResult($"{nameof(LegQuantity)}");

            _unitSystemConverter = new UnitSystemConverter(UnitType.Distance);
            // The volume position converter shares this unit system converter, so both lines and
            // focal points follow the same unit choice.
            _volumePositionUnitConverter = new VolumePositionUnitConverter(_unitSystemConverter);
            // A unit system change reconverts lines and focal points through
            // HandleUnitSystemChange.
            _unitSystemConverter.UnitSystemChanged += HandleUnitSystemChange;

            _linesObservable = new LocalObservableList<IReadOnlyList<IAScanLeg>>();

            // The property starts as null; UpdateBeamSpread publishes new values through the
            // _beamSpreadValue handle returned here.
            _beamSpreadProperty = PropertiesUtils.CreateValueProperty<IBeamSpread>(null, true, nameof(BeamSpread), out _beamSpreadValue);

            _distanceMatrixUnitConverter = new DistanceTransformationMatrixConverter(UnitType.Distance);
            _distanceMatrixUnitConverter.Changed += OnDistanceUnitChanged;

            // Local copies are filled before the business events below are subscribed, so the
            // public lists hold data from construction on.
            UpdateAll();
            UpdateBeamSpread();

            _rayTracingAccessor.Lines.CollectionChanged += OnBusinessLinesCollectionChanged;
            _rayTracingAccessor.FocalPoints.CollectionChanged += OnBusinessFocalPointsCollectionChanged;
            _rayTracingAccessor.BeamSpread.ValueChanged += OnBusinessBeamSpreadChanged;
        }

        /// <inheritdoc/>
        public INumericProperty<int> LegQuantity => _legQuantity;

        /// <inheritdoc/>
        public IObservableReadOnlyList<IReadOnlyList<IAScanLeg>> Lines => _linesObservable;

        /// <inheritdoc/>
        public IObservableReadOnlyList<VolumePosition> FocalPoints => _focalPoints;

        /// <inheritdoc/>
        public IValueProperty<IBeamSpread> BeamSpread => _beamSpreadProperty;

        /// <inheritdoc/>
        public void Dispose()
        {
            // Detached before the converter is disposed, so no unit change can trigger a rebuild
            // during teardown.
            _unitSystemConverter.UnitSystemChanged -= HandleUnitSystemChange;

            _legQuantity?.Dispose();
            _linesObservable?.Dispose();
            _unitSystemConverter?.Dispose();
            _focalPoints?.Dispose();
            _beamSpreadProperty?.Dispose();
            _beamSpreadValue?.Dispose();

            if (_rayTracingAccessor is null)
            {
                return;
            }

            _rayTracingAccessor.Lines.CollectionChanged -= OnBusinessLinesCollectionChanged;
            _rayTracingAccessor.FocalPoints.CollectionChanged -= OnBusinessFocalPointsCollectionChanged;
            _rayTracingAccessor.BeamSpread.ValueChanged -= OnBusinessBeamSpreadChanged;

            _distanceMatrixUnitConverter.Changed -= OnDistanceUnitChanged;
            _distanceMatrixUnitConverter?.Dispose();
        }

        private void OnDistanceUnitChanged(object sender, EventArgs e)
        {
            UpdateBeamSpread();
        }

        private void UpdateAll()
        {
            UpdateLines();
            UpdateFocalPoints();
        }

        private void UpdateLines()
        {
            List<List<AScanLeg>> copyLines = new List<List<AScanLeg>>();
            // Each business line is a list of legs, and every leg is wrapped with the shared
            // converter; for example, two lines of 3 and 1 legs give two model lists of 3 and 1
            // legs.
            foreach (IReadOnlyList<Minoza.BusinessCore.Data.IAScanLeg> lines in _rayTracingAccessor.Lines)
            {
                copyLines.Add(lines.Select(x => new AScanLeg(x, _volumePositionUnitConverter)).ToList());
            }
            // Swap replaces the whole content in one step, since the incremental event details are
            // not mapped.
            _linesObservable.Swap(copyLines);
        }

        private void UpdateFocalPoints()
        {
            var copyFocalPoints = new List<VolumePosition>();
            foreach (Minoza.BusinessCore.Data.VolumePosition volumePosition in _rayTracingAccessor.FocalPoints)
            {
                copyFocalPoints.Add(_volumePositionUnitConverter.Convert(volumePosition));
            }
            _focalPoints.Swap(copyFocalPoints);
        }

        private void UpdateBeamSpread()
        {
            Minoza.BusinessCore.RayTracing.IBeamSpread businessSpread = _rayTracingAccessor.BeamSpread.Value;
            // The result depends only on the current distance unit, because the input matrix is
            // fixed.
            TransformationMatrix matrix = _distanceMatrixUnitConverter.Convert(_meterTransformationMatrix);
            // A null business spread is passed on as null instead of being wrapped.
            _modelSpread = businessSpread is null ? null : new BeamSpread(businessSpread, matrix);
            _beamSpreadValue.SetValue(_modelSpread);
        }

        private void OnBusinessLinesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event arguments are ignored; any change rebuilds every line from the business
            // list.
            UpdateLines();
        }

        private void OnBusinessFocalPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Like lines, focal points are rebuilt and converted in full on any change.
            UpdateFocalPoints();
        }

        private void OnBusinessBeamSpreadChanged(object sender, EventArgs e)
        {
            UpdateBeamSpread();
        }

        private void HandleUnitSystemChange(object sender, EventArgs e)
        {
            // The beam spread is not rebuilt here, because it follows _distanceMatrixUnitConverter
            // through OnDistanceUnitChanged instead.
            UpdateAll();
        }
    }
}
