/*
 * Internal group view. It exposes the business-side group objects, gates, contexts, formation and
 * amplitude settings, positions, zooms, patch, cursors, probe assembly and thickness settings. It
 * also has calls to extract reading setup and to build DAC calibrations. The IGate alias fixes
 * IGate to the type in the Gate namespace, so InternalGates uses that type.
 */
using System.Collections.Generic;
using BaseUtil.Net.Value;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.Model.Inspection;
using Minoza.Model.Position;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Sizing;
using Minoza.Model.UltrasoundTechnology.Zoom;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalGroup : IGroup
    {
        /// <summary>
        /// The same business group is also exposed typed for phased-array and conventional use on
        /// the next line.
        /// </summary>
        IContextGroup BusinessGroup { get; }

        IPhasedArrayConventionalContextGroup BusinessPhasedArrayConventionalGroup { get; }

        VelocityPhasedArrayAndConventional PhasedArrayConventionalVelocity { get; }

        IReadOnlyList<IGate> InternalGates { get; }

        IContextCollection InternalContexts { get; }

        IInternalFormationSettings InternalFormationSettings { get; }

        IInternalAmplitudeSettings InternalAmplitudeSettings { get; }

        IGroupPositionCollection PositionList { get; }

        IZooms Zooms { get; }

        IInternalPatch InternalPatch { get; }

        bool HasGateSynchronizationEnabled { get; }

        ICursor ScanDataCursor { get; }

        ICursor IndexDataCursor { get; }

        IInternalProbeAssembly InternalProbeAssembly { get; }

        IInternalThicknessSettings InternalThicknessSettings { get; }

        /// <summary>
        /// Thickness source as a choice value, which is separate from the thickness settings above.
        /// </summary>
        ChoiceValue<IThicknessSource> ThicknessSourceChoiceValue { get; }

        ReadingSetup ExtractReadingSetup();

        /// <summary>
        /// Swaps the source of cursor positions.
        /// </summary>
        void SwapCursorPositionSource();

        /// <summary>
        /// Builds a manual DAC calibration for one context index.
        /// </summary>
        IManualDacCalibration CreateManualDacCalibration(int contextIndex);

        /// <summary>
        /// Builds a DAC calibration that uses the given envelope grabber.
        /// </summary>
        IDacCalibration CreateDacCalibration(ICalibrationEnvelopeGrabber envelopeGrabber);

        void UpdateAscanDataSource();
    }
}
