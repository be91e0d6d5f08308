using System;

using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.DataComponent;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

using BusinessGateEventType = Minoza.BusinessCore.GateEventType;
using BusinessPositionCorrectionType = Minoza.BusinessCore.UltrasoundPositionCorrectionType;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    /// <summary>
    /// Configures C-scan data for one group across several contexts. Once the configuration is
    /// applied, each source change calls the reconfiguration callback, except when data goes
    /// directly to the GPU.
    /// </summary>
    internal sealed class MultiContextCScanDataConfigurator : IMultiContextCScanDataConfigurator, IDisposable
    {
        private readonly PipelineConfigurationKey _configurationKey;
        private readonly Action _reconfigurePipeline;

        private IGpuDestination _gpuDestination;

        public BufferDataHandler CombinedBufferHandler { get; private set; }

        public MultiContextCScanDataConfiguration BusinessConfiguration { get; }

        public bool IsConfigurationApplied { get; set; }

        public bool UseDirectToGpu { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        public MultiContextCScanDataConfigurator(PipelineConfigurationKey configurationKey, Action reconfigurePipeline)
        {
            // Every source setter may invoke the callback, so it must be present from the start.
            if(reconfigurePipeline == null)
            {
                throw new ArgumentNullException(nameof(reconfigurePipeline));
            }

            _configurationKey = configurationKey;
            _reconfigurePipeline = reconfigurePipeline;

            BusinessConfiguration = CreateNewConfiguration();
        }

        public void Dispose()
        {
            CombinedBufferHandler = null;
            GroupDataAccessor.Invalidate();
        }

        public void SetGpuDestination(IGpuDestination gpu)
        {
            BusinessConfiguration.Gpu = gpu;
            // CreateNewConfiguration reads this field as well as the configuration.
            _gpuDestination = gpu;
        }

        public void SetAmplitudeGateSource(int dataSourceIndex, GateID gateId)
        {
            ushort businessGateId = (ushort)gateId;
            BusinessConfiguration.SetCScanAmplitudeConfiguration(dataSourceIndex, businessGateId);

            // Before the configuration is applied, changes only build up in BusinessConfiguration.
            // In direct-to-GPU mode no rebuild is requested.
            if (!UseDirectToGpu && IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void SetPositionGateSource(int dataSourceIndex, GateID gateId, GateEventType eventType, UltrasoundCorrectionType correctionType,
            double minimumThicknessInMillimeters, double maximumThicknessInMillimeters)
        {
            BusinessGateEventType businessEventType = ModelEnumsConverter.Convert(eventType);
            // Correction types other than Mixed, Surface and Isonified throw NotSupportedException
            // before the configuration is touched.
            BusinessPositionCorrectionType businessCorrectionType = GetBusinessUltrasoundPositionCorrectionType(correctionType);
            ushort businessGateId = (ushort)gateId;

            BusinessConfiguration.SetCScanTimeConfiguration(dataSourceIndex, businessGateId, businessEventType, businessCorrectionType,
                minimumThicknessInMillimeters, maximumThicknessInMillimeters);

            if (!UseDirectToGpu && IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void SetThicknessSource(int dataSourceIndex, IThicknessSource thickness, double minimumThicknessInMillimeters,
            double maximumThicknessInMillimeters)
        {
            // thickness and Measure1 are always dereferenced, so both must be non-null. Measure2
            // is optional.
            IThicknessMeasure beginSpanMeasure = thickness.Measure1;
            IThicknessMeasure endSpanMeasure = thickness.Measure2;

            // With one measure, thickness is read as a time from a single gate event, with Mixed
            // correction.
            if(endSpanMeasure == null)
            {
                ushort beginSpanGateId = (ushort)beginSpanMeasure.Gate;
                BusinessGateEventType beginSpanEvent = ModelEnumsConverter.Convert(beginSpanMeasure.Event);

                BusinessConfiguration.SetCScanTimeConfiguration(dataSourceIndex, beginSpanGateId, beginSpanEvent, BusinessPositionCorrectionType.Mixed,
                    minimumThicknessInMillimeters, maximumThicknessInMillimeters);
            }
            else
            {
                // With two measures, the span runs from the Measure2 event to the Measure1 event.
                ushort beginSpanGateId = (ushort)endSpanMeasure.Gate;
                BusinessGateEventType beginSpanEvent = ModelEnumsConverter.Convert(endSpanMeasure.Event);

                ushort endSpanGateId = (ushort)beginSpanMeasure.Gate;
                BusinessGateEventType endSpanEvent = ModelEnumsConverter.Convert(beginSpanMeasure.Event);

                // Thickness always uses Mixed correction, whatever correction type the position
                // source uses.
                BusinessConfiguration.SetCScanSpanConfiguration(dataSourceIndex,
                    beginSpanGateId, beginSpanEvent,
                    endSpanGateId, endSpanEvent,
                    BusinessPositionCorrectionType.Mixed,
                    minimumThicknessInMillimeters, maximumThicknessInMillimeters);
            }

            if (!UseDirectToGpu && IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        /// <summary>
        /// Changing the buffer size never requests a rebuild, even after the configuration is
        /// applied.
        /// </summary>
        public void SetBufferScanSize(int bufferScanSize)
        {
            BusinessConfiguration.BufferSize = bufferScanSize;
        }

        public IGroupDataAccessor RegisterBufferDataHandler(BufferDataHandler bufferHandler)
        {
            if (bufferHandler == null)
            {
                throw new ArgumentNullException(nameof(bufferHandler));
            }

            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot register a data handler on an already applied configuration.");
            }

            CombinedBufferHandler += bufferHandler;

            return GroupDataAccessor;
        }

        public void SetGroupDataID(int groupDataId)
        {
            GroupDataAccessor.InitializeGroupDataID(groupDataId);
            // The ID passes from int to uint, so -1 would become 4294967295.
            BusinessConfiguration.GroupDataID = (uint)GroupDataAccessor.GroupDataID;
        }

        private MultiContextCScanDataConfiguration CreateNewConfiguration()
        {
            if (_gpuDestination == null && UseDirectToGpu)
            {
                throw new InvalidOperationException("Gpu has to be non null.");
            }

            // BufferSize starts at int.MaxValue until SetBufferScanSize is called.
            return new MultiContextCScanDataConfiguration
            {
                SourceContextGroupsIds =
                    {
                        _configurationKey.GroupId
                    },
                BufferSize = int.MaxValue,
                GroupDataID = GenerateGroupDataId(),
                UseDirectToGpu = true,
                Gpu = _gpuDestination
            };
        }

        private uint GenerateGroupDataId()
        {
            return _configurationKey.GroupId;
        }

        /// <summary>
        /// Maps the model correction type onto the business enum one-to-one. Any other value
        /// throws.
        /// </summary>
        private static BusinessPositionCorrectionType GetBusinessUltrasoundPositionCorrectionType(UltrasoundCorrectionType correctionType)
        {
            switch (correctionType)
            {
                case UltrasoundCorrectionType.Mixed:
                    return BusinessCore.UltrasoundPositionCorrectionType.Mixed;

                case UltrasoundCorrectionType.Surface:
                    return BusinessCore.UltrasoundPositionCorrectionType.Surface;

                case UltrasoundCorrectionType.Isonified:
                    return BusinessCore.UltrasoundPositionCorrectionType.Isonified;

                default:
                    throw new NotSupportedException($"Invalid or unsupported correction type {correctionType}.");
            }
        }
    }
}
