// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps the inputs of a sensitivity calibration of a group.
    /// </summary>
    public sealed class SensitivityCalibrationInputs : ISensitivityCalibrationInputs, IDisposable
    {
        private readonly ObservableValue<double> _referenceAmplitude;
        private readonly ObservableValue<double> _cScanAmplitudeValue;

        /// <summary>
        /// Creates the inputs for <paramref name="targetGroup"/>, the reference amplitude being the group's.
        /// </summary>
        public SensitivityCalibrationInputs(IPhasedArrayConventionalContextGroup targetGroup)
        {
            TargetGroup = targetGroup;
            _referenceAmplitude = new ObservableValueBuilder<double>(nameof(SensitivityCalibrationInputs))
                .SetValue(targetGroup?.ReferenceAmplitude.Value ?? 80.0)
                .SetUnitType(UnitType.Percent)
                .BuildResult(nameof(ReferenceAmplitude));
            _cScanAmplitudeValue = new ObservableValueBuilder<double>(nameof(SensitivityCalibrationInputs))
                .SetValue(0.0)
                .SetUnitType(UnitType.Percent)
                .BuildResult(nameof(CScanAmplitudeValue));
        }

        /// <summary>
        /// The group calibrated.
        /// </summary>
        public IPhasedArrayConventionalContextGroup TargetGroup { get; }

        /// <inheritdoc/>
        public bool Is2or3AnglesCalibration { get; set; }

        /// <inheritdoc/>
        public IObservableValue<double> ReferenceAmplitude => _referenceAmplitude;

        /// <inheritdoc/>
        public IObservableValue<double> CScanAmplitudeValue => _cScanAmplitudeValue;

        /// <inheritdoc/>
        public IEnumerable<uint> ContextIds { get; set; }

        /// <inheritdoc/>
        public ICScanDataCollectionByContext AmplitudeEnvelope { get; set; }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _referenceAmplitude.Dispose();
            _cScanAmplitudeValue.Dispose();
        }
    }
}
