/*
 * Captures a group's total gain once, at construction, and writes that saved value back on
 * Restore, undoing gain changes made in between.
 */
namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    public sealed class GainRestorer : Tool.IStateRestorer
    {
        private readonly Model.UltrasoundTechnology.IGroup _group;

        private readonly double _gain;

        public GainRestorer(Model.UltrasoundTechnology.IGroup group)
        {
            _group = group;
            _gain = _group.AmplitudeSettings.TotalGain.Value;
        }

        /// <inheritdoc />
        public void Restore()
        {
            _group.AmplitudeSettings.TotalGain.Value = _gain;
        }
    }
}
