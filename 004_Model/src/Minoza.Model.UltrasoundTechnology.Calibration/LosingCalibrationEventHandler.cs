namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Handles the notice that calibrations are about to be lost.
    /// </summary>
    public delegate void LosingCalibrationEventHandler(LosingCalibrationEventArguments arguments);
}
