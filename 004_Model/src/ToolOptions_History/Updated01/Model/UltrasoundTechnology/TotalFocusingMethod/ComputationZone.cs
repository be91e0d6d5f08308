/*
 * Presents a business total focusing method computation zone as numeric properties for scan, index
 * and depth bounds, volumetric bounds, steps and counts. Each property is built once in the
 * constructor from the matching business value. Distance values use the current distance unit with
 * fixed metric and imperial increment lists, while counts are plain integers. The business zone's
 * change notification is relayed as ComputationZoneChanged, and status queries and adjustments
 * pass straight through to the business zone. Dispose detaches the relay before it releases
 * properties.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Data;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.FullMatrixCapture;
using BusinessUnits = Minoza.Model.Tool.Units;
using BusinessUnitType = BaseUtil.Net.Unit.UnitType;
using static Minoza.Model.Diagnostic.DiagnosticSingleton;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    internal sealed class ComputationZone : IComputationZone, IDisposable
    {
        #region Fields
        /// <summary>
        /// The business zone supplies every initial value and receives the Adjust and GetStatus
        /// calls. It must be non-null, because the constructor reads from it at once.
        /// </summary>
        private readonly ITotalFocusingMethodComputationZone _businessZone;
        private readonly NumericProperty<double> _scanOffset;
        private readonly NumericProperty<double> _scanMaximum;
        private readonly NumericProperty<double> _indexMinimum;
        private readonly NumericProperty<double> _indexMaximum;
        private readonly NumericProperty<double> _volumetricIndexMinimum;
        private readonly NumericProperty<double> _volumetricIndexMaximum;
        private readonly NumericProperty<double> _indexStep;
        private readonly NumericProperty<int> _indexCount;
        private readonly NumericProperty<double> _depthMinimum;
        private readonly NumericProperty<double> _depthMaximum;
        private readonly NumericProperty<double> _volumetricDepthMinimum;
        private readonly NumericProperty<double> _volumetricDepthMaximum;
        private readonly NumericProperty<double> _depthStep;
        private readonly NumericProperty<int> _depthCount;
        private readonly NumericProperty<double> _step;
        #endregion

        #region Increments

        /// <summary>
        /// Step increments offered for millimeter values and passed to every distance builder.
        /// </summary>
        internal static double[] DefaultMetricIncrements = new[] { 0.0100, 0.100, 1.000 };
        /// <summary>
        /// Step increments offered for inch values. They are finer than the metric list because an
        /// inch is about 25.4 millimeters, so 0.001 in is roughly 0.025 mm.
        /// </summary>
        internal static double[] DefaultImperialIncrements = new[] { 0.0010, 0.0050, 0.050, 0.500, 1.000 };
        #endregion

        #region Constructors
        public ComputationZone(ITotalFocusingMethodComputationZone businessZone)
        {
            _businessZone = businessZone;
                        
            // Each distance property takes a fresh builder from the pool, so unit and increments
            // are set anew and no builder state carries over between properties.
            _scanOffset     = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.ScanOffset)
                                    .BuildResult(nameof(ScanOffset) + "_Property");
            _scanMaximum    = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.ScanOffset)
                                    .BuildResult(nameof(ScanOffset) + "_Property");

            _indexMinimum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.IndexOffsetMinimum)
                                    .BuildResult(nameof(IndexMinimum) + "_Property");
            // Tags the property with this type's full name and the constructor, in addition to the
            // name given to BuildResult.
            _indexMinimum.UpdateDebugInformation(GetType().FullName, ".ctor");
            _indexMaximum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.IndexOffsetMaximum)
                                    .BuildResult(nameof(IndexMaximum) + "_Property");
            _indexMaximum.UpdateDebugInformation(GetType().FullName, ".ctor");

            _volumetricIndexMinimum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.VolumetricIndexOffsetMinimum)
                                    .BuildResult(nameof(IndexMinimum) + "_Property");
            _volumetricIndexMaximum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.VolumetricIndexOffsetMaximum)
                                    .BuildResult(nameof(IndexMaximum) + "_Property");

            _indexStep      = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.IndexOffsetStep)
                                    .BuildResult(nameof(IndexStep) + "_Property");
            // Counts are integers, so they use a builder with no distance unit or increments.
            _indexCount     = GetIntPropertyBuilder()
                                    .SetSourceValue(_businessZone.IndexOffsetCount)
                                    .BuildResult(nameof(IndexCount) + "_Property");

            _depthMinimum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.DepthOffsetMinimum)
                                    .BuildResult(nameof(DepthMinimum) + "_Property");
            _depthMinimum.UpdateDebugInformation(GetType().FullName, ".ctor");
            _depthMaximum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.DepthOffsetMaximum)
                                    .BuildResult(nameof(DepthMaximum) + "_Property");
            _depthMaximum.UpdateDebugInformation(GetType().FullName, ".ctor");

            _volumetricDepthMinimum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.VolumetricDepthOffsetMinimum)
                                    .BuildResult(nameof(VolumetricDepthMinimum) + "_Property");

            _volumetricDepthMaximum   = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.VolumetricDepthOffsetMaximum)
                                    .BuildResult(nameof(VolumetricDepthMaximum) + "_Property");


            _depthStep      = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.DepthOffsetStep)
                                    .BuildResult(nameof(DepthStep) + "_Property");
            _depthCount     = GetIntPropertyBuilder()
                                    .SetSourceValue(_businessZone.DepthOffsetCount)
                                    .BuildResult(nameof(DepthCount) + "_Property");
            _step           = GetDoublePropertyBuilder()
                                    .SetSourceValue(_businessZone.Step)
                                    .BuildResult(nameof(Step) + "_Property");
            _step.UpdateDebugInformation(GetType().FullName, ".ctor");
            
            // Subscribed last, once every property exists, so a relayed change never reaches
            // listeners while the zone is only partly built.
            _businessZone.ComputationZoneChanged += BusinessComputationZoneChanged;
        }

        /// <summary>
        /// Gets a pooled integer builder that logs through HandlePropertyLogging and is tagged with
        /// this method's name.
        /// </summary>
        private static NumericPropertyBuilder<int> GetIntPropertyBuilder()
        {
            return PropertyBuilderPool.Instance
                                      .GetNumericPropertyBuilderInstance<int>(HandlePropertyLogging, nameof(GetIntPropertyBuilder));
        }

        /// <summary>
        /// Gets a pooled double builder set to the current distance unit choice. It registers the
        /// metric list for millimeters and the imperial list for inches. Each unit also gets its
        /// own pair of further parameters: 1.0 and 2 for millimeters, and 0.05 and 4 for inches.
        /// </summary>
        private static NumericPropertyBuilder<double> GetDoublePropertyBuilder()
        {
            return PropertyBuilderPool.Instance
                                      .GetNumericPropertyBuilderInstance<double>(HandlePropertyLogging, nameof(GetDoublePropertyBuilder))
                                      .SetUnit(BusinessUnits.Instance.DistanceUnitType.ChoiceValue)
                                      .AddUnitParameters(BusinessUnitType.Millimeter, DefaultMetricIncrements, 1.0, 2)
                                      .AddUnitParameters(BusinessUnitType.Inch, DefaultImperialIncrements, 0.05, 4);
        }
        #endregion

        #region IComputationZone
        /// <summary>
        /// Raised with this zone as sender and empty arguments each time the business zone reports
        /// a change.
        /// </summary>
        public event EventHandler ComputationZoneChanged;

        public INumericProperty<double> ScanOffset => _scanOffset;
        public INumericProperty<double> IndexMinimum => _indexMinimum;
        public INumericProperty<double> IndexMaximum => _indexMaximum;
        public INumericProperty<double> VolumetricIndexMinimum => _volumetricIndexMinimum;
        public INumericProperty<double> VolumetricIndexMaximum => _volumetricIndexMaximum;
        public INumericProperty<double> IndexStep => _indexStep;
        public INumericProperty<int> IndexCount => _indexCount;
        public INumericProperty<double> DepthMinimum => _depthMinimum;
        public INumericProperty<double> DepthMaximum => _depthMaximum;
        public INumericProperty<double> VolumetricDepthMinimum => _volumetricDepthMinimum;
        public INumericProperty<double> VolumetricDepthMaximum => _volumetricDepthMaximum;
        public INumericProperty<double> DepthStep => _depthStep;
        public INumericProperty<int> DepthCount => _depthCount;
        public INumericProperty<double> Step => _step;

        public void Dispose()
        {
            // Detach from the business zone before releasing properties, so no change is relayed
            // from a zone whose properties are already disposed.
            _businessZone.ComputationZoneChanged -= BusinessComputationZoneChanged;
            _scanOffset?.Dispose();
            _indexMinimum?.Dispose();
            _indexMaximum?.Dispose();
            _indexStep?.Dispose();
            _indexCount?.Dispose();
            _depthMinimum?.Dispose();
            _depthMaximum?.Dispose();
            _depthStep?.Dispose();
            _depthCount?.Dispose();
            _step?.Dispose();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only forwards the notification; no property value is rebuilt here.
        /// </summary>
        private void BusinessComputationZoneChanged()
        {
            ComputationZoneChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        
        #region Public Methods
        /// <summary>
        /// Each call wraps the business zone's current status in a new ComputationZoneStatus;
        /// nothing is cached.
        /// </summary>
        public IComputationZoneStatus GetStatus()
        {
            return new ComputationZoneStatus(_businessZone.GetStatus());
        }
        /// <summary>
        /// Passes the partial zone index bounds to the business zone unchanged; no conversion or
        /// check happens here.
        /// </summary>
        public void Adjust(NumericValueData<double> partialZoneMinIndex, NumericValueData<double> partialZoneMaxIndex)
        {
            _businessZone.Adjust(partialZoneMinIndex, partialZoneMaxIndex);
        }
        #endregion
        
    }
}
