/*
 * A time-corrected gain curve editor bound to the acquisition pipeline. It passes null for the
 * optional collaborators and turns off layout, gate updates and context editing. It keeps the
 * caller's TCG and A-scan synchronisation flags. On construction it selects the base's initial
 * context.
 */
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal class TimeCorrectedGainCurveEditorLive : TimeCorrectedGainCurveEditor
    {
        public TimeCorrectedGainCurveEditorLive(IChoiceProperty<IGroup> groupSelector,
                                                ICalibrationAcquisitionController calibrationAcquisitionController,
                                                IBusinessPipelineConfigurator acquisitionBusinessPipelineConfigurator,
                                                ITimeCorrectedGain businessTimeCorrectedGain,
                                                ICalibrationService businessCalibration,
                                                bool isTcgSynchro,
                                                bool isAScanSynchro
                )
            : base(groupSelector, 
                calibrationAcquisitionController,
                acquisitionBusinessPipelineConfigurator, 
                null, 
                businessTimeCorrectedGain, 
                businessCalibration, 
                null, 
                true, 
                null, 
                null, 
                null, 
                isTcgSynchro, 
                isAScanSynchro,
                isNeedLayout:false, 
                isNeedUpdateGate: false, 
                isAcquisitionPipelineConfigurator: true,
                isEditableContextSelector: false)
        {
            // This runs after the base constructor, so InitialContextId and ContextSelector are
            // already set up by the base.
            ContextSelector.SelectedContextID.Value = InitialContextId;
        }

        /// <summary>
        /// Left empty so that moving a sizing point in this editor never moves a gate. This matches
        /// isNeedUpdateGate being false.
        /// </summary>
        protected override void UpdateGateDisplacement(ISizingPointEditor point)
        { }
    }
}
