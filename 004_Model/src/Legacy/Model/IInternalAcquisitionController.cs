/*
 * Internal acquisition controller that also serves C-scan and A-scan data and publishes empty
 * cycles. It takes a group data accessor for readings and writes business cycle data.
 */
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model
{
    internal interface IInternalAcquisitionController : IAcquisitionController, ICScanDataAccessor, IEmptyCyclePublisher, IAScanDataAccessor
    {
        void SetReadingsGroupDataAccessor(IGroupDataAccessor groupDataAccessor);

        void WriteData(IBusinessCycleData cycleData);
    }
}
