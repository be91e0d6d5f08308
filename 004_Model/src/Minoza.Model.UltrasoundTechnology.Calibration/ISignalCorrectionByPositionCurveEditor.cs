namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Edits a curve that corrects the signal by position (TCG, DAC).
    /// </summary>
    public interface ISignalCorrectionByPositionCurveEditor
    {
    }
}
