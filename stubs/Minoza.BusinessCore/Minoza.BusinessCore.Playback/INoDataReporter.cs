// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// Is told when a playback finds no data for a group.
    /// </summary>
    public interface INoDataReporter
    {
        /// <summary>
        /// Reports that a group has no data at the replayed position.
        /// </summary>
        /// <param name="groupId">The group.</param>
        void ReportNoData(uint groupId);
    }
}
