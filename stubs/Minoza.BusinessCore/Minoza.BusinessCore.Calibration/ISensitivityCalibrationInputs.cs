// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The inputs of a sensitivity calibration.
    /// </summary>
    public interface ISensitivityCalibrationInputs
    {
        /// <summary>
        /// Gets or sets whether only two or three angles are calibrated, the others being interpolated.
        /// </summary>
        bool Is2or3AnglesCalibration { get; set; }

        /// <summary>
        /// The amplitude the reflector must reach, in percent.
        /// </summary>
        IObservableValue<double> ReferenceAmplitude { get; }

        /// <summary>
        /// The amplitude measured in the reference gate, in percent.
        /// </summary>
        IObservableValue<double> CScanAmplitudeValue { get; }

        /// <summary>
        /// Gets or sets the contexts calibrated.
        /// </summary>
        IEnumerable<uint> ContextIds { get; set; }

        /// <summary>
        /// Gets or sets the amplitude envelope, one datum per context.
        /// </summary>
        ICScanDataCollectionByContext AmplitudeEnvelope { get; set; }
    }
}
