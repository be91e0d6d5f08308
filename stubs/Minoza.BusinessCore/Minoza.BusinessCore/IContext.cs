// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Calibration.Dgs;
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// A context of a group: one beam with its A-scan window, positioning, delays, gains and sizing curves.
    /// </summary>
    public interface IContext
    {
        /// <summary>Gets the context identifier.</summary>
        uint ID { get; }

        /// <summary>Gets the A-scan window of the context.</summary>
        IAScanWindowSettings AscanWindow { get; }

        /// <summary>Gets the positioning of the beam.</summary>
        IBeamPositioning BeamPositioning { get; }

        /// <summary>Gets the gates of the beam (when the gates are set beam by beam).</summary>
        IEnumerable<IGate> Gates { get; }

        /// <summary>Gets the beam delay.</summary>
        IBoundedValue<double> BeamDelay { get; }

        /// <summary>Gets the gain offset of the beam.</summary>
        IBoundedValue<double> GainOffset { get; }

        /// <summary>Gets the sum gain of the beam.</summary>
        IBoundedValue<double> SumGain { get; }

        /// <summary>Gets how the sum gain is set.</summary>
        IChoiceValue<SumGainMode> SumGainMode { get; }

        /// <summary>Gets the DGS information of the context.</summary>
        IDGSContextInfo DgsInfo { get; }

        /// <summary>Gets the DAC curve of the context.</summary>
        IReadOnlySizingCurve DistanceAmplitudeCorrection { get; }

        /// <summary>Gets the DGS curve of the context.</summary>
        IReadOnlySizingCurve DistanceGainSizing { get; }

        /// <summary>Gets the TCG curve of the context.</summary>
        IObservableValue<IReadOnlySizingCurve> TimeCorrectedGainCurve { get; }
    }
}
