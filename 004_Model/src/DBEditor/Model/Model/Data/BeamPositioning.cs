/*
 * Wraps a business-core beam positioning source into six numeric properties for display: a
 * refracted angle, three skew angles measured against different references, and scan and index
 * offsets. Each property comes from a pooled numeric property builder. The builder binds the
 * property to a value on the source object, sets its unit and registers unit parameters. The
 * property then gets this type's name as debug information. Angles are always in degrees. The two
 * offsets take the distance unit chosen in the application-wide units setting at the moment they
 * are built. The class owns all six properties and releases them in Dispose.
 */
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;

namespace Minoza.Model.Data
{
    public sealed class BeamPositioning : IBeamPositioning
    {
        private readonly NumericProperty<double> _refractedAngle;
        private readonly NumericProperty<double> _skewRelativeToTransducer;
        private readonly NumericProperty<double> _skewRelativeToProbe;
        private readonly NumericProperty<double> _skewRelativeToMechanical;
        private readonly NumericProperty<double> _scanOffset;
        private readonly NumericProperty<double> _indexOffset;

        public INumericProperty<double> RefractedAngle
        {
            get { return _refractedAngle; }
        }

        public INumericProperty<double> SkewRelativeToTransducer
        {
            get { return _skewRelativeToTransducer; }
        }

        public INumericProperty<double> SkewRelativeToProbe
        {
            get { return _skewRelativeToProbe; }
        }

        public INumericProperty<double> SkewRelativeToMechanical
        {
            get { return _skewRelativeToMechanical; }
        }

        public INumericProperty<double> ScanOffset
        {
            get { return _scanOffset; }
        }

        public INumericProperty<double> IndexOffset
        {
            get { return _indexOffset; }
        }


        /// <summary>
        /// Builds the properties in a fixed order. The probe and mechanical skews are configured
        /// inline with one shared builder instance, so each chain starts with Reset. The other four
        /// come from the static factories below. Of the two inline skews, only the probe skew is
        /// marked read-only.
        /// </summary>
        public BeamPositioning(Minoza.BusinessCore.IBeamPositioning beamPositioning)
        {
            NumericPropertyBuilder<double> builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            _refractedAngle = CreateRefractedAngleProperty(beamPositioning);
            // Every property is tagged with the same debug information, the full name of this
            // type.
            _refractedAngle.UpdateDebugInformation(GetType().FullName);

            _skewRelativeToProbe = builder.Reset()
                .SetSourceValue(beamPositioning.SkewRelativeToProbe)
                .SetUnit(UnitType.Degree)
                .SetReadonly(true)
                .AddUnitParameters(UnitType.Degree, new[] { 1.0 }, 1, 1)
                .BuildResult("SkewRelativeToProbe_Property");

            _skewRelativeToProbe.UpdateDebugInformation(GetType().FullName);

            _skewRelativeToMechanical = builder.Reset()
                .SetSourceValue(beamPositioning.SkewRelativeToMechanical)
                .SetUnit(UnitType.Degree)
                .AddUnitParameters(UnitType.Degree, new[] { 1.0 }, 1, 1)
                .BuildResult("SkewRelativeToMechanical_Property");

            _skewRelativeToMechanical.UpdateDebugInformation(GetType().FullName);

            _skewRelativeToTransducer = CreateSkewRelativeToTransducerProperty(beamPositioning);
            _skewRelativeToTransducer.UpdateDebugInformation(GetType().FullName);

            _scanOffset = CreateScanOffsetProperty(beamPositioning);
            _scanOffset.UpdateDebugInformation(GetType().FullName);

            _indexOffset = CreateIndexOffsetProperty(beamPositioning);
            _indexOffset.UpdateDebugInformation(GetType().FullName);
        }

        /// <summary>
        /// Internal static, so the same read-only degree property can be built from a business-core
        /// source without a BeamPositioning instance. It takes its own builder from the pool
        /// instead of sharing the constructor's builder.
        /// </summary>
        internal static NumericProperty<double> CreateRefractedAngleProperty(Minoza.BusinessCore.IBeamPositioning beamPositioning)
        {
            NumericPropertyBuilder<double> builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            return builder
                .SetSourceValue(beamPositioning.RefractedAngle)
                .SetReadonly(true)
                .SetUnit(UnitType.Degree)
                .AddUnitParameters(UnitType.Degree, new[] { 1.0, 5.0, 10.0 }, 1, 2)
                .BuildResult("RefractedAngle_Property");
        }

        /// <summary>
        /// Same degree unit and parameters as the refracted angle, but this builder chain does not
        /// call SetReadonly.
        /// </summary>
        internal static NumericProperty<double> CreateSkewRelativeToTransducerProperty(Minoza.BusinessCore.IBeamPositioning beamPositioning)
        {
            NumericPropertyBuilder<double> builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            return builder
                .SetSourceValue(beamPositioning.SkewRelativeToTransducer)
                .SetUnit(UnitType.Degree)
                .AddUnitParameters(UnitType.Degree, new[] { 1.0, 5.0, 10.0 }, 1, 2)
                .BuildResult("SkewRelativeToTransducer_Property");
        }

        /// <summary>
        /// The unit is read from Units.Instance.DistanceUnitType once, when the property is built.
        /// Parameters are registered for both millimetres and inches, so either distance unit has a
        /// configuration.
        /// </summary>
        internal static NumericProperty<double> CreateScanOffsetProperty(Minoza.BusinessCore.IBeamPositioning beamPositioning)
        {
            NumericPropertyBuilder<double> builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            // The bound source value is the scan offset relative to the universe.
            return builder
                .SetSourceValue(beamPositioning.ScanOffsetRelativeToUniverse)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Millimeter, new[] { 0.01, 0.1, 1, 5 }, 1, 2)
                .AddUnitParameters(UnitType.Inch, new[] { 0.001, 0.01, 0.05, 0.125 }, 0.125, 3)
                .BuildResult("ScanOffset_Property");
        }

        /// <summary>
        /// Same configuration as CreateScanOffsetProperty, bound to the index offset relative to
        /// the universe.
        /// </summary>
        internal static NumericProperty<double> CreateIndexOffsetProperty(Minoza.BusinessCore.IBeamPositioning beamPositioning)
        {
            NumericPropertyBuilder<double> builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            return builder
                .SetSourceValue(beamPositioning.IndexOffsetRelativeToUniverse)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Millimeter, new[] { 0.01, 0.1, 1, 5 }, 1, 2)
                .AddUnitParameters(UnitType.Inch, new[] { 0.001, 0.01, 0.05, 0.125 }, 0.125, 3)
                .BuildResult("IndexOffset_Property");
        }

        /// <summary>
        /// Disposes all six owned properties. The null-conditional calls turn an unassigned field
        /// into a no-op.
        /// </summary>
        public void Dispose()
        {
            _refractedAngle?.Dispose();
            _skewRelativeToTransducer?.Dispose();
            _skewRelativeToProbe?.Dispose();
            _skewRelativeToMechanical?.Dispose();
            _scanOffset?.Dispose();
            _indexOffset?.Dispose();
        }
    }
}
