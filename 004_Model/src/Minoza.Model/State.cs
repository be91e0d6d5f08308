namespace Minoza.Model
{
    /// <summary>
    /// The states of the model's state machine (and of the engine's, which follows it).
    /// </summary>
    public enum State
    {
        /// <summary>
        /// The setup state: the instrument is configured, nothing is acquired.
        /// </summary>
        Setup,

        /// <summary>
        /// Same as <see cref="Setup"/>.
        /// </summary>
        STATE_SETUP = Setup,

        /// <summary>
        /// Same as <see cref="Setup"/>.
        /// </summary>
        CONFIG = Setup,


        /// <summary>
        /// The calibration state: a calibration is under way.
        /// </summary>
        Calibration,

        /// <summary>
        /// Same as <see cref="Calibration"/>.
        /// </summary>
        STATE_CALIBRATION = Calibration,

        /// <summary>
        /// Same as <see cref="Calibration"/> (the state machine accessor's calibration state).
        /// </summary>
        Configuration = Calibration,

        /// <summary>
        /// Same as <see cref="Calibration"/>.
        /// </summary>
        CalibratingDgs = Calibration,

        /// <summary>
        /// Same as <see cref="Calibration"/>.
        /// </summary>
        Production = Calibration,

        /// <summary>
        /// Same as <see cref="Calibration"/>.
        /// </summary>
        ValidateCancel = Calibration,

        /// <summary>
        /// The analysis state: acquired or loaded data is reviewed.
        /// </summary>
        Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/> (the state the A-scan data source is kept in, any beam chosen).
        /// </summary>
        Modifying = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        STATE_ANALYSIS = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        HISTORY = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        Review = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        Playback = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        Measure = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        EditCursor = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        Idle = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        StartupReady = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        Set = Analysis,

        /// <summary>
        /// Same as <see cref="Analysis"/>.
        /// </summary>
        PostHttpConfiguringState = Analysis,

        /// <summary>
        /// The acquisition state: data is acquired from the instrument.
        /// </summary>
        Acquisition,

        /// <summary>
        /// Same as <see cref="Acquisition"/> (the state a group's A-scan data source, gate tracking, applies in).
        /// </summary>
        OpenForSetup = Acquisition,

        /// <summary>
        /// Same as <see cref="Acquisition"/>.
        /// </summary>
        STATE_ACQUISITION = Acquisition,

        /// <summary>
        /// Same as <see cref="Acquisition"/>.
        /// </summary>
        Acquiring = Acquisition,

        /// <summary>
        /// Same as <see cref="Acquisition"/>.
        /// </summary>
        REPLAY = Acquisition,

        /// <summary>
        /// Same as <see cref="Acquisition"/>.
        /// </summary>
        Standby = Acquisition,


        /// <summary>
        /// Same as <see cref="Acquisition"/>.
        /// </summary>
        NoInspection = Acquisition,

        /// <summary>
        /// Same as <see cref="Acquisition"/>.
        /// </summary>
        Hardware_Test = Acquisition
    }
}
