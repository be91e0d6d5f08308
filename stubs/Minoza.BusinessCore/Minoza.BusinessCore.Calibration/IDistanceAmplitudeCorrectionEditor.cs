// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Edits the distance amplitude correction curve of a context.
    /// </summary>
    public interface IDistanceAmplitudeCorrectionEditor
    {
    }
}
