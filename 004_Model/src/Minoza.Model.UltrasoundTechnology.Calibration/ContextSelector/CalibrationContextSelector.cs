/*
 * Mirrors a source context selector: it starts with the source's available contexts and copies the
 * source's angle and VPA read-only flags. It pushes its own current context back to the source
 * only while CanUpdateSource is true.
 */
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using Minoza.Model.Layout.Configuration;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal sealed class CalibrationContextSelector : ContextSelector
    {
        private readonly IContextSelector _sourceContextSelector;

        private bool _canUpdateSource;

        public bool CanUpdateSource
        {
            get => _canUpdateSource;
            set
            {
                _canUpdateSource = value;

                // Turning updates on runs the change handler at once, so the source picks up any
                // context chosen while updates were off. Turning them off pushes nothing.
                if (value) { OnCurrentContextChanged(); }
            }
        }

        public CalibrationContextSelector(IContextSelector sourceContextSelector, 
                                          IBusinessPipelineConfigurator calibrationPipelineConfigurator,
                                          uint targetGroupId,
                                          bool isReadOnly = false)
            : base(sourceContextSelector.Contexts.AvailableValues,
                  isReadOnly,
                  calibrationPipelineConfigurator,
                  targetGroupId,
                  null)
        {
            _sourceContextSelector = sourceContextSelector;
            IsAngleReadOnly = sourceContextSelector.CurrentContextAngle.IsReadOnly;
            IsVpaReadOnly = sourceContextSelector.CurrentContextVPA.IsReadOnly;
        }

        protected override void OnCurrentContextChanged()
        {
            // While updates are off, neither the source nor the base handler sees the change.
            if (!CanUpdateSource) { return; }

            // The source is written before the base handler runs, so base-side listeners see the
            // source already in step.
            _sourceContextSelector.Contexts.Value = Contexts.Value;
            base.OnCurrentContextChanged();
        }
    }
}
