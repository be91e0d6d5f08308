/*
 * Holds a weld overlay outline, made of line and arc segments in the Y–Z plane, together with its
 * placement: translation, rotation about the X axis and a percentage scale. These values are
 * combined into a transformation matrix that is exposed as a property. Segments enter either from
 * a DXF file through TryBuildFromDxfFile or from a saved setup through ApplySetup, and
 * ExtractSetup writes them back out. Each placement setter stores its backing field and then
 * rebuilds the matrix and the scaled width and thickness. Handlers on the specimen, its part type
 * and the plate's HasWeld clear the overlay unless the part is a plate without a weld, and Dispose
 * detaches those handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;

using FoundationCLI.Geometry3D;

using Minoza.BusinessCore.Specimen;
using Minoza.BusinessCore.Workflow;
using Minoza.Model.Setup;
using Minoza.Model.Tool;

using Size = System.Windows.Size;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The synchronized custom weld overlay.
    /// </summary>
    internal class SynchronizedCustomWeldOverlaySolid : ICustomWeldOverlay, IDisposable
    {
        /// <summary>
        /// Per-axis factor applied on top of the percentage scale. It starts as the identity
        /// (1,1,1), and the flip methods negate its Y or Z component.
        /// </summary>
        private Vector _localScale = new Vector(1, 1, 1);
        /// <summary>
        /// Offset added to the user translation in GetTransform. FlipVertical moves its Z
        /// component, and ApplySetup restores it from a setup.
        /// </summary>
        private Vector _localTranslation = new Vector();
        /// <summary>
        /// Unscaled outline size, taken from the DXF or recovered from a setup. Width and Thickness
        /// show this size multiplied by scale/100.
        /// </summary>
        private Size _dimensions = new Size(0, 0);
        /// <summary>
        /// Read-only backing value that the TransformationMatrix property wraps through the
        /// distance converter.
        /// </summary>
        private ObservableValue<TransformationMatrix> _transformationMatrix;
        private DistanceTransformationMatrixConverter _distanceTransformationMatrixConverter;

        private readonly IObservableValue<BusinessCore.Specimen.ISpecimen> _specimen;
        /// <summary>
        /// Plate that currently has HasWeld_ValueChanged attached, or null when none is attached.
        /// UnregisterPartType relies on it to detach the handler from the same plate.
        /// </summary>
        private BusinessCore.Specimen.IPlate _currentPlate;
        private readonly LocalObservableList<ISegment> _segments;

        /// <summary>
        /// Width and thickness values are read-only to callers. They are written only by this
        /// class, when an overlay is loaded or when the scale changes.
        /// </summary>
        private BoundedValue<double> _widthValue;
        private BoundedValue<double> _thicknessValue;
        /// <summary>
        /// Placement values read and write the backing doubles below through delegates. Every write
        /// therefore goes through the matching Set method and rebuilds the transform.
        /// </summary>
        private BoundedValue<double> _translateX;
        private BoundedValue<double> _translateY;
        private BoundedValue<double> _translateZ;
        private BoundedValue<double> _rotationAngle;
        private BoundedValue<double> _scale;
        private ObservableValue<bool> _haveValidOverlay;
        private ObservableValue<bool> _useCustomOverlayAutoZoom;

        /// <summary>
        /// Backing storage for the placement values. _scaleValue is a percentage, so 100 means
        /// unscaled.
        /// </summary>
        private double _rotationAngleValue;
        private double _translateXValue;
        private double _translateYValue;
        private double _translateZValue;
        private double _scaleValue;

        /// <summary>
        /// Value changed event.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Gets the segments.
        /// </summary>
        public IObservableReadOnlyList<ISegment> Segments => _segments;

        /// <summary>
        /// Gets the transformation matrix property.
        /// </summary>
        public IValueProperty<TransformationMatrix> TransformationMatrix { get; private set; }

        /// <summary>
        /// Gets the specimen thickness.
        /// </summary>
        public double SpecimenThickness => _specimen.Value.Plate.Thickness.Value;

        /// <summary>
        /// Gets the width property.
        /// </summary>
        public INumericProperty<double> Width { get; private set; }

        /// <summary>
        /// Gets the thickness property.
        /// </summary>
        public INumericProperty<double> Thickness { get; private set; }

        /// <summary>
        /// Gets the translate x property.
        /// </summary>
        public INumericProperty<double> TranslateX { get; private set; }

        /// <summary>
        /// Gets the translate y property.
        /// </summary>
        public INumericProperty<double> TranslateY { get; private set; }

        /// <summary>
        /// Gets the translate z property.
        /// </summary>
        public INumericProperty<double> TranslateZ { get; private set; }

        /// <summary>
        /// Gets the rotation angle property.
        /// </summary>
        public INumericProperty<double> RotationAngle { get; private set; }

        /// <summary>
        /// Gets the scale property.
        /// </summary>
        public INumericProperty<double> Scale { get; private set; }

        /// <summary>
        /// Gets the have valid overlay property.
        /// </summary>
        public IValueProperty<bool> HaveValidOverlay { get; private set; }

        /// <summary>
        /// Gets the use custom overlay autozoom property.
        /// </summary>
        public IValueProperty<bool> UseCustomOverlayAutoZoom { get; private set; }

        /// <summary>
        /// Lock shared by every value and property built here. Code run inside GetLockedScope
        /// groups their change notifications.
        /// </summary>
        internal NotificationLock NotificationLock { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizedCustomWeldOverlaySolid"/> class.
        /// </summary>
        public SynchronizedCustomWeldOverlaySolid(IObservableValue<BusinessCore.Specimen.ISpecimen> specimen)
        {
            // RegisterPartType reads _specimen.Value, so the specimen must already hold a value
            // when this object is constructed.
            _specimen = specimen;
            _segments = new LocalObservableList<ISegment>(null);

            // Properties must exist before the part handlers are attached, because those handlers
            // can reset the values.
            InitializeProperties();
            RegisterPartType();

            _specimen.ValueChanged += OnSpecimenValueChanged;

            // Starts with an identity matrix and raises ValueChanged once.
            UpdateTransform(new TransformationMatrix());
        }

        private void InitializeProperties()
        {
            // Builds the lock from the pool's NotificationLock, so all builders below share it.
            NotificationLock = new NotificationLock(PropertyBuilderPool.Instance.NotificationLock);

            _distanceTransformationMatrixConverter = new DistanceTransformationMatrixConverter(UnitType.Distance);

            using (var scope = BuilderUtils.CreateObservableValueBuilder(out ObservableValueBuilder<TransformationMatrix> builder1, NotificationLock))
            {
                _transformationMatrix = builder1.SetValue(new TransformationMatrix()).SetReadOnly(true).BuildResult("TransformationMatrix_Value");
            }
            using (var scope = BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<TransformationMatrix> builder2, NotificationLock))
            {
                TransformationMatrix = builder2.SetSourceValue(_transformationMatrix).SetConverter(_distanceTransformationMatrixConverter).BuildResult("TransformationMatrix_Property");
            }
            using (var scope = BuilderUtils.CreateObservableValueBuilder(out ObservableValueBuilder<bool> builder3, NotificationLock))
            {
                _haveValidOverlay = builder3.SetValue(false).SetReadOnly(true).BuildResult("HaveValidOverlay_Value");
            }
            using (var scope = BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<bool> builder4, NotificationLock))
            {
                HaveValidOverlay = builder4.SetSourceValue(_haveValidOverlay).BuildResult("HaveValidOverlay_Property");
            }
            using (var scope = BuilderUtils.CreateObservableValueBuilder(out ObservableValueBuilder<bool> builder5, NotificationLock))
            {
                // Unlike the other observable values, this one is built writable so that callers
                // can change the auto-zoom flag.
                _useCustomOverlayAutoZoom = builder5.SetValue(false).SetReadOnly(false).BuildResult("UseCustomOverlayAutoZoom_Value");
            }
            using (var scope = BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<bool> builder6, NotificationLock))
            {
                UseCustomOverlayAutoZoom = builder6.SetSourceValue(_useCustomOverlayAutoZoom).BuildResult("UseCustomOverlayAutoZoom_Property");
            }

            Width = CreateWidthProperty(out _widthValue);
            Thickness = CreateThicknessProperty(out _thicknessValue);
            // The getter and setter lambdas bind each translation value to its backing field and
            // to its Set method.
            TranslateX = CreateTranslationProperty(out _translateX, () => _translateXValue, SetTranslateX, "TranslateX_Value");
            TranslateY = CreateTranslationProperty(out _translateY, () => _translateYValue, SetTranslateY, "TranslateY_Value");
            TranslateZ = CreateTranslationProperty(out _translateZ, () => _translateZValue, SetTranslateZ, "TranslateZ_Value");
            RotationAngle = CreateRotationAngleProperty(out _rotationAngle);
            Scale = CreateScaleProperty(out _scale);

            // Any change to the segment list, such as Clear or Swap, raises ValueChanged.
            _segments.CollectionChanged += _segments_CollectionChanged;
        }

        /// <summary>
        /// Width starts at zero and read-only. It is set on load and recomputed from _dimensions
        /// whenever the placement changes.
        /// </summary>
        private INumericProperty<double> CreateWidthProperty(out BoundedValue<double> boundedValue)
        {
            boundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, "CreateWidthProperty")
                .SetValue(0d)
                .SetUnitType(UnitType.Distance)
                .SetReadOnly(true)
                .BuildResult();

            return
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "CreateWidthProperty")
                .SetSourceValue(boundedValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Distance, new double[] { 0.1, 0.5, 1, 5 }, 1, 1)
                .AddUnitParameters(UnitType.Length, new double[] { 0.01, 0.1, 0.5, 1 }, 0.5, 2)
                .BuildResult("Width_Value");
        }

        private INumericProperty<double> CreateThicknessProperty(out BoundedValue<double> boundedValue)
        {
            boundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, "CreateThicknessProperty")
                .SetValue(0d)
                .SetUnitType(UnitType.Distance)
                .SetReadOnly(true)
                .BuildResult();

            return
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "CreateThicknessProperty")
                .SetSourceValue(boundedValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Distance, new double[] { 0.1, 0.5, 1, 5 }, 1, 1)
                .AddUnitParameters(UnitType.Length, new double[] { 0.01, 0.1, 0.5, 1 }, 0.5, 2)
                .BuildResult("Thickness_Value");
        }

        /// <summary>
        /// Shared builder for the three translation properties. The debug string becomes the build
        /// name of the property.
        /// </summary>
        private INumericProperty<double> CreateTranslationProperty(out BoundedValue<double> boundedValue, Func<double> valueGetter, Action<double> valueSetter, string debug)
        {
            boundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, "CreateTranslationProperty")
                .SetValue(valueGetter, valueSetter)
                .SetUnitType(UnitType.Distance)
                .SetReadOnly(true)
                .BuildResult();

            return
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "CreateTranslationProperty")
                .SetSourceValue(boundedValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Distance, new double[] { 0.1, 0.5, 1, 5 }, 1, 1)
                .AddUnitParameters(UnitType.Length, new double[] { 0.01, 0.1, 0.5, 1 }, 0.5, 2)
                .BuildResult(debug);
        }

        /// <summary>
        /// The angle is in degrees and bounded to the range -360 to 360.
        /// </summary>
        private INumericProperty<double> CreateRotationAngleProperty(out BoundedValue<double> boundedValue)
        {
            boundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, "CreateRotationAngleProperty")
                .SetValue(() => _rotationAngleValue, SetRotationAngle)
                .SetUnitType(UnitType.Angle)
                .SetMinimumBoundary(-360)
                .SetMaximumBoundary(360)
                .SetReadOnly(true)
                .BuildResult();

            return
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "CreateRotationAngleProperty")
                .SetSourceValue(boundedValue)
                .SetUnit(UnitType.Angle)
                .AddUnitParameters(UnitType.Angle, new double[] { 0.1, 0.5, 1, 5 }, 1, 1)
                .BuildResult("RotationAngle_Value");
        }

        /// <summary>
        /// _scaleValue is set to 100 before building, so the getter reports 100 percent from the
        /// start. Scale is bounded to the range 0 to 1000 percent.
        /// </summary>
        private INumericProperty<double> CreateScaleProperty(out BoundedValue<double> boundedValue)
        {
            _scaleValue = 100;
            boundedValue =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, "CreateScaleProperty")
                .SetValue(() => _scaleValue, SetScale)
                .SetUnitType(UnitType.Ratio)
                .SetMinimumBoundary(0)
                .SetMaximumBoundary(1000)
                .SetReadOnly(true)
                .BuildResult();

            return
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "CreateScaleProperty")
                .SetSourceValue(boundedValue)
                .SetUnit(UnitType.Ratio)
                .AddUnitParameters(UnitType.Ratio, new double[] { 0.001, 0.01, 0.1, 1, 5 }, 1, 3)
                .BuildResult("Scale_Value");
        }

        /// <summary>
        /// Called by the bounded value when RotationAngle is written. It stores the new angle and
        /// then rebuilds the transform and the scaled sizes.
        /// </summary>
        private void SetRotationAngle(double value)
        {
            _rotationAngleValue = value;
            UpdateTransformValueChanged();
        }

        private void SetScale(double value)
        {
            _scaleValue = value;
            UpdateTransformValueChanged();
        }

        private void SetTranslateX(double value)
        {
            _translateXValue = value;
            UpdateTransformValueChanged();
        }

        private void SetTranslateY(double value)
        {
            _translateYValue = value;
            UpdateTransformValueChanged();
        }

        private void SetTranslateZ(double value)
        {
            _translateZValue = value;
            UpdateTransformValueChanged();
        }

        /// <summary>
        /// The dispose method that does the work.
        /// </summary>
        /// <param name="disposing">Indicates that this method should actually do the work.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Disposes the converter, detaches the segment handler, and then disposes the
            // placement values and the properties built on them, along with the matrix and flag
            // values.
            _distanceTransformationMatrixConverter?.Dispose();
            _segments.CollectionChanged -= _segments_CollectionChanged;

            _translateX.Dispose();
            _translateY.Dispose();
            _translateZ.Dispose();
            ((NumericProperty<double>)TranslateX).Dispose();
            ((NumericProperty<double>)TranslateY).Dispose();
            _rotationAngle.Dispose();
            ((NumericProperty<double>)RotationAngle).Dispose();
            _scale.Dispose();
            ((NumericProperty<double>)Scale).Dispose();

            _transformationMatrix.Dispose();
            _haveValidOverlay.Dispose();
            _useCustomOverlayAutoZoom.Dispose();
        }

        /// <summary>
        /// Dispose the synchronized custom weld overlay.
        /// </summary>
        public void Dispose()
        {
            // Handlers on the part type, the plate and the specimen are detached before the values
            // are disposed, so no later callback reaches a disposed value.
            UnregisterPartType();
            _specimen.ValueChanged -= OnSpecimenValueChanged;

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With clearSegments set to false, the outline, sizes and flags are kept and only the
        /// placement returns to its defaults. Each SetValue below runs its Set method, which does
        /// nothing else while the segment list is empty.
        /// </summary>
        private void ResetValues(bool clearSegments = true)
        {
            using (NotificationLock.GetLockedScope())
            {
                if (clearSegments)
                {
                    _segments.Clear();
                    _widthValue.SetValue(0);
                    _thicknessValue.SetValue(0);
                    _haveValidOverlay.SetValue(false);
                    _useCustomOverlayAutoZoom.SetValue(false);
                }

                _translateX.SetValue(0);
                _translateY.SetValue(0);
                _translateZ.SetValue(0);
                _rotationAngle.SetValue(0);
                _scale.SetValue(100);
                // The local vectors are reset after the setters, so a matrix built by those
                // setters can still contain the old flips. ResetTransform replaces that matrix
                // with the identity afterwards.
                _localScale = new Vector(1, 1, 1);
                _localTranslation = new Vector();
            }
        }

        /// <summary>
        /// Only the placement values become editable while an overlay is loaded. Width and
        /// Thickness stay read-only.
        /// </summary>
        private void UpdateReadOnly(bool readOnly)
        {
            _translateX.IsReadOnly = readOnly;
            _translateY.IsReadOnly = readOnly;
            _translateZ.IsReadOnly = readOnly;
            _rotationAngle.IsReadOnly = readOnly;
            _scale.IsReadOnly = readOnly;
        }

        /// <summary>
        /// A new specimen moves the handlers to its part and then applies the plate and weld rule
        /// to the overlay.
        /// </summary>
        private void OnSpecimenValueChanged(object sender, EventArgs e)
        {
            RegisterPartType();
            UpdateCustomOverlayFromPart();
        }

        private void RegisterPartType()
        {
            // Detaching first keeps repeated calls from subscribing the handlers twice.
            UnregisterPartType();

            _specimen.Value.PartType.ValueChanged += PartType_ValueChanged;

            // The HasWeld handler is attached only when the part is a plate. For any other part,
            // _currentPlate stays null.
            if (_specimen.Value.PartType.Value != BusinessCore.Specimen.PartType.Plate)
            {
                return;
            }

            _currentPlate = _specimen.Value.Plate;
            _currentPlate.HasWeld.ValueChanged += HasWeld_ValueChanged;
        }

        private void UnregisterPartType()
        {
            _specimen.Value.PartType.ValueChanged -= PartType_ValueChanged;

            // Did we currently register a HasWeld callback?
            if (_currentPlate == null)
            {
                return;
            }

            // Unregister HasWeld callback and invalidate current part plate.
            _currentPlate.HasWeld.ValueChanged -= HasWeld_ValueChanged;
            _currentPlate = null;
        }

        /// <summary>
        /// Callback for has weld changed, which resets the custom overlay.
        /// </summary>
        private void HasWeld_ValueChanged(object sender, EventArgs e)
        {
            UpdateCustomOverlayFromPart();
        }

        /// <summary>
        /// Callback for part type changed, which resets the custom overlay.
        /// </summary>
        private void PartType_ValueChanged(object sender, EventArgs e)
        {
            // The part type may have switched to or from a plate, so the handlers are moved before
            // the rule is checked again.
            RegisterPartType();
            UpdateCustomOverlayFromPart();
        }

        private void UpdateCustomOverlayFromPart()
        {
            // The overlay is kept only for a plate without a weld. A part that is not a plate, or
            // a plate with a weld, clears the segments and locks the placement.
            if (_specimen.Value.PartType.Value == BusinessCore.Specimen.PartType.Plate && !_specimen.Value.Plate.HasWeld.Value)
            {
                return;
            }

            ResetOverlay();
        }

        /// <summary>
        /// Sets the Transformation Matrix and raises the value changed notification.
        /// </summary>
        /// <param name="transform">The new transform.</param>
        private void UpdateTransform(TransformationMatrix transform)
        {
            // ValueChanged is raised for every matrix update, and it is also raised for every
            // segment list change.
            _transformationMatrix.SetValue(transform);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tries to build the segments from the specified dxf file.
        /// </summary>
        /// <param name="dxfFilename">The dxf filename.</param>
        /// <returns>The result of the build.</returns>
        public DxfResult TryBuildFromDxfFile(string dxfFilename)
        {
            // The whole load runs inside one locked scope. Values are reset and locked first, so a
            // file that yields no segments leaves an empty overlay with no valid overlay flag.
            using (NotificationLock.GetLockedScope())
            {
                ResetValues();
                UpdateReadOnly(true);

                // _dimensions receives the outline's width and height as an out parameter.
                var segments = DxfFileHelper.TryCreateSegmentsFromDxf(DxfFileHelper.LoaDxfFile(dxfFilename), out _dimensions);

                // The early return still disposes the locked scope, because it happens inside the
                // using block.
                if (!segments.Any())
                {
                    return new DxfResult(DxfResult.ResultType.ErrorInvalidDxf);
                }

                // The scale has just been reset to 100, so the displayed sizes equal the raw
                // dimensions.
                _widthValue.SetValue(_dimensions.Width);
                _thicknessValue.SetValue(_dimensions.Height);
                _segments.Swap(segments);

                _haveValidOverlay.SetValue(true);
                // The placement was just reset, so the matrix is the identity.
                UpdateTransform(new TransformationMatrix());
                UpdateReadOnly(false);
            }

            // Either dimension above 5000 gives LargeOverlay. For example, 6000 by 200 gives
            // LargeOverlay and 4000 by 200 gives Success.
            return new DxfResult(_dimensions.Width > 5000 || _dimensions.Height > 5000 ? DxfResult.ResultType.LargeOverlay : DxfResult.ResultType.Success);
        }

        /// <summary>
        /// Flips the weld overlay horizontally.
        /// </summary>
        public void FlipHorizontal()
        {
            // The outline points have X = 0, so negating the Y factor mirrors the outline across Y
            // = 0. The translation is not adjusted here.
            _localScale = new Vector(_localScale.X, _localScale.Y * -1, _localScale.Z);

            UpdateTransform(GetTransform());
        }

        /// <summary>
        /// Flips the weld overlay vertically.
        /// </summary>
        public void FlipVertical()
        {
            // The Z offset moves by Thickness times the new Z factor negated. Flipping from 1 to
            // -1 adds Thickness, and flipping back subtracts it, so two flips restore both
            // vectors.
            _localScale = new Vector(_localScale.X, _localScale.Y, _localScale.Z * -1);

            var z = _localTranslation.Z + (Thickness.Value * _localScale.Z * -1);
            _localTranslation = new Vector(_localTranslation.X, _localTranslation.Y, z);

            UpdateTransform(GetTransform());
        }

        /// <summary>
        /// Resets the transform.
        /// </summary>
        public void ResetTransform()
        {
            using (NotificationLock.GetLockedScope())
            {
                // The segments, sizes and flags are kept, and only the placement is cleared before
                // the identity matrix is set.
                ResetValues(false);
                UpdateTransform(new TransformationMatrix());
            }
        }

        /// <summary>
        /// Resets the weld overlay.
        /// </summary>
        public void ResetOverlay()
        {
            // Clears everything and locks the placement. ResetValues takes the notification lock
            // on its own.
            ResetValues();
            UpdateReadOnly(true);
        }

        private void UpdateTransformValueChanged()
        {
            // Every placement setter ends here. With no segments, the matrix and sizes are left
            // untouched, which is what happens during ResetValues and ApplySetup before the
            // segments are swapped in.
            if (!Segments.Any())
            {
                return;
            }

            UpdateTransform(GetTransform());

            // The sizes are rescaled from the raw dimensions. For example, a raw width of 200 at
            // scale 150 gives 300.
            _widthValue.SetValue(_dimensions.Width * (_scale.Value / 100));
            _thicknessValue.SetValue(_dimensions.Height * (_scale.Value / 100));
        }

        private void _segments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private TransformationMatrix GetTransform()
        {
            // TranslateX and TranslateY go onto the Y and Z axes of the outline's plane, and the
            // local translation is then added.
            var translation = FoundationCLI.Geometry3D.TransformationMatrix.CreateTranslation(new Vector(0, _translateX.Value, _translateY.Value) + _localTranslation);
            // The rotation is about the X axis, which is the normal of the Y–Z plane that the
            // outline lies in.
            var rotation = FoundationCLI.Geometry3D.TransformationMatrix.CreateRotationAroundArbitraryAxis(Angle.FromDegrees(_rotationAngle.Value), new Vector(1, 0, 0));
            // The percentage is turned into a factor for each axis. For example, scale 50 with
            // local scale (1,-1,1) gives (0.5,-0.5,0.5).
            var scale = FoundationCLI.Geometry3D.TransformationMatrix.CreateScale(new Vector((_scale.Value / 100) * _localScale.X, (_scale.Value / 100) * _localScale.Y, (_scale.Value / 100) * _localScale.Z));

            return translation * rotation * scale;
        }

        internal void ApplySetup(CustomWeldOverlaySetup setup)
        {
            // A null setup, or one with no segments, leaves an empty overlay with the placement
            // locked.
            ResetOverlay();

            if (setup?.Segments == null || !setup.Segments.Any())
            {
                return;
            }

            var segments = new List<ISegment>();

            foreach (var setupSegment in setup.Segments)
            {
                // A segment without a center becomes a line. Each 2D setup point (X,Y) maps to the
                // 3D point (0,X,Y).
                if (setupSegment.Center == null)
                {
                    segments.Add(new LineSegment(new Point(0, setupSegment.FirstPoint.X, setupSegment.FirstPoint.Y), new Point(0, setupSegment.SecondPoint.X, setupSegment.SecondPoint.Y)));
                }
                else if (setupSegment.IsCircle.HasValue && setupSegment.IsCircle.Value)
                {
                    // IsCircle set to true gives a full circle swept from 0 to 360 degrees around
                    // the center.
                    segments.Add(new ArcSegment(new Point(0, setupSegment.Center.X, setupSegment.Center.Y), setupSegment.Radius.Value, new Vector(1, 0, 0), new Vector(0, 0, 1), Angle.FromDegrees(0), Angle.FromDegrees(360)));
                }
                else if (setupSegment.IsCircle.HasValue && !setupSegment.IsCircle.Value)
                {
                    // IsCircle set to false gives an arc between the first and second points. A
                    // segment with a center but no IsCircle value is skipped.
                    segments.Add(new ArcSegment(new Point(0, setupSegment.Center.X, setupSegment.Center.Y), setupSegment.Radius.Value, new Vector(-1, 0, 0), new Vector(0, 1, 0), new Point(0, setupSegment.FirstPoint.X, setupSegment.FirstPoint.Y), new Point(0, setupSegment.SecondPoint.X, setupSegment.SecondPoint.Y)));
                }
            }

            // LocalTranslation, LocalScale and Translation are read without null checks, so a
            // setup with segments must carry all three.
            _localTranslation = new Vector(setup.LocalTranslation.X, setup.LocalTranslation.Y, setup.LocalTranslation.Z);
            _localScale = new Vector(setup.LocalScale.X, setup.LocalScale.Y, setup.LocalScale.Z);
            // The setup stores scaled sizes, so dividing by scale/100 recovers the raw size. For
            // example, width 300 at scale 150 gives 200. A scale of 0 keeps the stored sizes
            // unchanged and avoids dividing by zero.
            _dimensions = setup.Scale != 0
                ? new Size(setup.Width * 100 / setup.Scale, setup.Thickness * 100 / setup.Scale)
                : new Size(setup.Width, setup.Thickness);

            // The segment list is still empty at this point, so these setters do not rebuild the
            // transform. The explicit GetTransform call below does that after the swap.
            _widthValue.SetValue(setup.Width);
            _thicknessValue.SetValue(setup.Thickness);
            _translateX.SetValue(setup.Translation.X);
            _translateY.SetValue(setup.Translation.Y);
            _translateZ.SetValue(setup.Translation.Z);
            _rotationAngle.SetValue(setup.Rotation);
            _scale.SetValue(setup.Scale);

            _segments.Swap(segments);
            // The valid overlay flag is false if every setup segment was skipped, yet the
            // placement is still unlocked below.
            _haveValidOverlay.SetValue(segments.Any());

            UpdateTransform(GetTransform());
            UpdateReadOnly(false);
        }

        internal CustomWeldOverlaySetup ExtractSetup()
        {
            // Returns null when there is no outline, rather than an empty setup.
            if (!Segments.Any())
            {
                return null;
            }

            var segments = new SetupSegment[Segments.Count];

            for (int i = 0; i < Segments.Count; i++)
            {
                // Each 3D point is written back as the setup point (Y, Z), which reverses the
                // mapping used in ApplySetup.
                var segment = Segments[i];
                if (segment is LineSegment lineSegment)
                {
                    segments[i] = new SetupSegment()
                    {
                        FirstPoint = new SetupPoint() { X = segment.FirstPoint.Y, Y = segment.FirstPoint.Z },
                        SecondPoint = new SetupPoint() { X = segment.SecondPoint.Y, Y = segment.SecondPoint.Z }
                    };
                }
                else if (segment is ArcSegment arcSegment)
                {
                    // An arc whose last angle is about 360 degrees is saved as a circle with only
                    // its center and radius. Any other arc also keeps its two endpoints.
                    if (Comparison.AreApproximatelyEqual(arcSegment.LastAngle.Degrees, 360))
                    {
                        segments[i] = new SetupSegment()
                        {
                            Center = new SetupPoint() { X = arcSegment.Centroid.Y, Y = arcSegment.Centroid.Z },
                            Radius = arcSegment.Radius,
                            IsCircle = true
                        };
                    }
                    else
                    {
                        segments[i] = new SetupSegment()
                        {
                            Center = new SetupPoint() { X = arcSegment.Centroid.Y, Y = arcSegment.Centroid.Z },
                            FirstPoint = new SetupPoint() { X = segment.FirstPoint.Y, Y = segment.FirstPoint.Z },
                            SecondPoint = new SetupPoint() { X = segment.SecondPoint.Y, Y = segment.SecondPoint.Z },
                            Radius = arcSegment.Radius,
                            IsCircle = false
                        };
                    }
                }
            }

            // Width and Thickness are saved as scaled values together with the scale, which
            // ApplySetup divides back to recover the raw dimensions.
            return new CustomWeldOverlaySetup
            {
                Width = Width.Value,
                Thickness = Thickness.Value,
                Segments = segments,
                LocalScale = new SetupVector() { X = _localScale.X, Y = _localScale.Y, Z = _localScale.Z },
                LocalTranslation = new SetupVector() { X = _localTranslation.X, Y = _localTranslation.Y, Z = _localTranslation.Z },
                Translation = new SetupVector() { X = TranslateX.Value, Y = TranslateY.Value, Z = TranslateZ.Value },
                Rotation = RotationAngle.Value,
                Scale = Scale.Value
            };
        }
    }
}
