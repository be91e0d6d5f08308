using Minoza.Model.Layout.Data.Buffer;

namespace Minoza.Model.Layout.Data
{
    interface IUpdatableTwoDimensionalLineWithPaletteCollection : ITwoDimensionalLineWithPaletteCollection
    {
        // should register with ITwoDimensionalDataBuffer's IDirectWriteNotification
        // to receive updating notification when linecycle belows to the buffer. In that
        // it is a temporary solution before enabling update source data at a higher level, eg ChannelScanFormationData
        // rather than lower level ilinecycleSource.
        void UpdateSource(BusinessCore.Data.IAScanFormation aScanFormation);
    }
}
