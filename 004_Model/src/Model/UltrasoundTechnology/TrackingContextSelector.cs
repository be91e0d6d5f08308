/*
 * Keeps a context selector's selection in step with the context that the business pipeline is
 * tracking. The constructor subscribes to the configurator's context-tracking notifications, and
 * each reported context id is written into the inherited SelectedContextID. Dispose unsubscribes
 * before the base class is disposed.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Configuration;
using BaseUtil.Net.Collections;

namespace Minoza.Model.UltrasoundTechnology
{
    internal class TrackingContextSelector : ContextSelector
    {
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;
        /// <summary>
        /// Guard flag so the handler is registered with the configurator at most once and
        /// unregistered only if it was registered.
        /// </summary>
        private bool _isSubscribed;

        public TrackingContextSelector(IObservableReadOnlyList<IContext> contexts, IBusinessPipelineConfigurator businessPipelineConfigurator, uint groupId) :
            base(contexts, false, businessPipelineConfigurator, groupId)
        {
            _businessPipelineConfigurator = businessPipelineConfigurator;
            SubscribeToPipelineContextTracking();
        }

        private void UnsubscribeFromPipelineContextTracking()
        {
            if (_isSubscribed)
            {
                _businessPipelineConfigurator.UnsubscribeFromContextTrackingChanges(OnTrackedContextChanged);
                _isSubscribed = false;
            }
        }

        private void SubscribeToPipelineContextTracking()
        {
            if (!_isSubscribed)
            {
                _businessPipelineConfigurator.SubscribeToContextTrackingChanges(OnTrackedContextChanged);
                _isSubscribed = true;
            }
        }

        private void OnTrackedContextChanged(uint trackedContextId)
        {
            // Unchecked uint-to-int cast: ids above int.MaxValue wrap to negative selected ids.
            SelectedContextID.Value = (int)trackedContextId;
        }

        protected override void Dispose(bool disposing)
        {
            // Must run before the configurator is nulled, since unsubscribing goes through that
            // reference.
            UnsubscribeFromPipelineContextTracking();
            _businessPipelineConfigurator = null;
            base.Dispose(disposing);
        }
    }
}
