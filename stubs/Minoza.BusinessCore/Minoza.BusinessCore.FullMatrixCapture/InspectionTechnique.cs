// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// Full matrix capture inspection technique.
    /// </summary>
    public enum InspectionTechnique
    {
        /// <summary>
        /// Pulse echo.
        /// </summary>
        PulseEcho,

        /// <summary>
        /// Tandem.
        /// </summary>
        Tandem
    }
}
