using System.Collections.Generic;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Inspection;
using Minoza.Model.Probe;
using Minoza.Model.Reading;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// An ultrasound group: a probe assembly, its formation, gates and settings.
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// Gets the a scan range.
        /// </summary>
        INumericProperty<double> AScanRange { get; }

        /// <summary>
        /// Gets the a scan start.
        /// </summary>
        INumericProperty<double> AScanStart { get; }

        /// <summary>
        /// Gets the a scan synchronization.
        /// </summary>
        IChoiceProperty<AScanSynchronizationType> AScanSynchronization { get; }

        /// <summary>
        /// Gets the amplitude settings.
        /// </summary>
        IAmplitudeSettings AmplitudeSettings { get; }

        /// <summary>
        /// Gets the auto name.
        /// </summary>
        IValueProperty<string> AutoName { get; }

        /// <summary>
        /// Gets the c scan data sources.
        /// </summary>
        IReadOnlyList<IChoiceProperty<CScanDataSource>> CScanDataSources { get; }

        /// <summary>
        /// Gets the calibration states.
        /// </summary>
        ICalibrationState CalibrationStates { get; }

        /// <summary>
        /// Gets the connector technology.
        /// </summary>
        Technology ConnectorTechnology { get; }

        /// <summary>
        /// Gets the curve compliance.
        /// </summary>
        ICompliance CurveCompliance { get; }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        IChoiceProperty<DataSourceType> DataSource { get; }

        /// <summary>
        /// Gets the formation settings.
        /// </summary>
        IFormationSettings FormationSettings { get; }

        /// <summary>
        /// Gets the group technology.
        /// </summary>
        IObservableValue<Technology> GroupTechnology { get; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// Gets whether interpolation enabled.
        /// </summary>
        bool InterpolationEnabled { get; }

        /// <summary>
        /// Gets the interpolation factor.
        /// </summary>
        uint InterpolationFactor { get; }

        /// <summary>
        /// Tells whether sizing curve synchronized.
        /// </summary>
        bool IsSizingCurveSynchronized();

        /// <summary>
        /// Gets the patch.
        /// </summary>
        IPatch Patch { get; }

        /// <summary>
        /// Gets the programmed a scan start.
        /// </summary>
        INumericProperty<double> ProgrammedAScanStart { get; }

        /// <summary>
        /// Gets the readings.
        /// </summary>
        IReadingSelector Readings { get; }

        /// <summary>
        /// Gets the rectification type.
        /// </summary>
        IChoiceProperty<RectificationType> RectificationType { get; }

        /// <summary>
        /// Gets the sizing.
        /// </summary>
        ISizing Sizing { get; }

        /// <summary>
        /// Gets the source probe assembly.
        /// </summary>
        IValueProperty<IProbeAssembly> SourceProbeAssembly { get; }

        /// <summary>
        /// Gets the thickness settings.
        /// </summary>
        IThicknessSettings ThicknessSettings { get; }

        /// <summary>
        /// Gets the thickness source.
        /// </summary>
        IChoiceProperty<IThicknessSource> ThicknessSource { get; }

        /// <summary>
        /// Gets the transceiver mode.
        /// </summary>
        IChoiceProperty<TransceiverMode> TransceiverMode { get; }

        /// <summary>
        /// Gets the ultrasound correction type.
        /// </summary>
        IChoiceProperty<UltrasoundCorrectionType> UltrasoundCorrectionType { get; }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        IValueProperty<string> UserName { get; }

        /// <summary>
        /// Gets the velocity.
        /// </summary>
        IVelocity Velocity { get; }

        /// <summary>
        /// Gets the wedge delay.
        /// </summary>
        INumericProperty<double> WedgeDelay { get; }

        /// <summary>
        /// Gets the ultrasound unit type (distance or time) the A-scan is in.
        /// </summary>
        IValueProperty<UltrasoundUnitType> UltrasoundUnitType { get; }
    }
}
