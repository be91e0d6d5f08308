using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// A context (beam) of a group.
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Gets the ascan window reader.
        /// </summary>
        IAscanWindowReader AscanWindowReader { get; }

        /// <summary>
        /// Gets the beam delay.
        /// </summary>
        INumericProperty<double> BeamDelay { get; }

        /// <summary>
        /// Gets the beam positioning.
        /// </summary>
        IBeamPositioning BeamPositioning { get; }

        /// <summary>
        /// Gets the distance amplitude correction.
        /// </summary>
        IReadOnlySizingCurve DistanceAmplitudeCorrection { get; }

        /// <summary>
        /// Gets the distance gain sizing.
        /// </summary>
        IReadOnlySizingCurve DistanceGainSizing { get; }

        /// <summary>
        /// Gets the gain offset.
        /// </summary>
        INumericProperty<double> GainOffset { get; }

        /// <summary>
        /// Gets the gates.
        /// </summary>
        IReadOnlyList<Gate.IGate> Gates { get; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// Gets the sum gain.
        /// </summary>
        INumericProperty<double> SumGain { get; }

        /// <summary>
        /// Gets the sum gain mode.
        /// </summary>
        IChoiceProperty<UpdateMode> SumGainMode { get; }

        /// <summary>
        /// Gets the time corrected gain curve.
        /// </summary>
        IValueProperty<ISignalCorrectionByPositionCurve> TimeCorrectedGainCurve { get; }
    }
}
