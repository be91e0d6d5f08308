/*
 * Holds the display state for one group's formation: a visibility flag, the current visualization
 * kind, and two sub-visualizations, one for total focusing and one for phased array and
 * conventional formations. The constructor builds both sub-visualizations from the group's
 * internal formation settings and then subscribes to formation type changes. Each change re-maps
 * the type, updates both sub-visualizations and only then publishes the new CurrentType. Every
 * property, sub-visualization and observer goes into one disposable composite, so Dispose releases
 * them together.
 */
using System;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Display
{
    internal sealed class FormationVisualization : IFormationVisualization, IDisposable
    {
        private readonly IInternalGroup _group;

        private readonly ValueProperty<bool> _isVisible;

        private readonly TotalFocusingMethodVisualization _totalFocusingMethodVisualization;

        /// <summary>
        /// Collects everything created here that must be released; Dispose hands them all back
        /// through this one call.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();

        public IValueProperty<bool> IsVisible
        {
            get { return _isVisible; }
        }

        public IValueProperty<VisualizationType> CurrentType { get; }

        public ITotalFocusingMethodVisualization TotalFocusingMethodVisualization
        {
            get { return _totalFocusingMethodVisualization; }
        }

        IPhasedArrayConventionalVisualization IFormationVisualization.PhasedArrayConventionalVisualization
        {
            get { return PhasedArrayConventionalVisualization; }
        }

        internal PhasedArrayConventionalVisualization PhasedArrayConventionalVisualization { get; }

        public FormationVisualization(IInternalGroup group, bool isVisible)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            _group = group;
            InitializeProperty(out _isVisible, isVisible, "IsVisible");
            // The start value comes from the current formation type; a type missing from the
            // mapping below throws ArgumentOutOfRangeException from the constructor.
            var visualizationType = FormationTypeToVisualizationType(group.FormationSettings.Type.Value);
            InitializeProperty(out ValueProperty<VisualizationType> currentType, visualizationType, "CurrentType");
            CurrentType = currentType;

            _totalFocusingMethodVisualization = CreateTFMVisualization();
            PhasedArrayConventionalVisualization = CreatePAAndUTVisualization();

            // Subscribing comes last because the handler uses both sub-visualizations, which must
            // exist by then.
            CreateFormationTypeObserver(group);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// The out parameter lets the constructor fill the readonly _isVisible field through this
        /// helper. The debug name gets a suffix, so "IsVisible" becomes "IsVisible_Property".
        /// </summary>
        private void InitializeProperty<T>(out ValueProperty<T> property, T initialValue, string debugName)
        {
            property = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<T>()
                .SetValue(initialValue)
                .BuildResult(debugName + "_Property");

            _disposables.Add(property);
        }

        private TotalFocusingMethodVisualization CreateTFMVisualization()
        {
            var tfmVisualization = new TotalFocusingMethodVisualization(_group.InternalFormationSettings);

            _disposables.Add(tfmVisualization);

            return tfmVisualization;
        }

        private PhasedArrayConventionalVisualization CreatePAAndUTVisualization()
        {
            var paVisualization = new PhasedArrayConventionalVisualization(_group.InternalFormationSettings);
            // Contexts are handed over at once, whatever the current formation type; only a later
            // type change can clear them.
            paVisualization.UpdateContexts(_group.InternalContexts);

            _disposables.Add(paVisualization);

            return paVisualization;
        }

        private void CreateFormationTypeObserver(IInternalGroup group)
        {
            var observer = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                group.InternalFormationSettings.Type,
                OnFormationTypeChanged);

            _disposables.Add(observer);
        }

        private void OnFormationTypeChanged(FormationType formationType)
        {
            var visualizationType = FormationTypeToVisualizationType(formationType);

            // For phased array or conventional, the total focusing side is updated first and the
            // contexts are then attached. For total focusing, the contexts are cleared first and
            // then that side is updated.
            if (visualizationType == VisualizationType.PhasedArrayConventional)
            {
                _totalFocusingMethodVisualization.UpdateFormationType();
                PhasedArrayConventionalVisualization.UpdateContexts(_group.InternalContexts);
            }
            else
            {
                // Null detaches the phased array visualization from the group's contexts while the
                // formation is total focusing.
                PhasedArrayConventionalVisualization.UpdateContexts(null);
                _totalFocusingMethodVisualization.UpdateFormationType();
            }

            // Set last, so anyone reacting to CurrentType finds both sub-visualizations already
            // updated.
            CurrentType.Value = visualizationType;
        }

        /// <summary>
        /// Six formation types map to PhasedArrayConventional and TotalFocalingMethod maps to
        /// TotalFocusingMethod. Any other value, such as an enum member added without a case here,
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static VisualizationType FormationTypeToVisualizationType(FormationType formationType)
        {
            switch (formationType)
            {
                case FormationType.ConventionalWedgeArray:
                case FormationType.ConventionalRectilinearArray:
                case FormationType.ConventionalCircumferentialArray:
                case FormationType.Detection:
                case FormationType.ConventionalUltrasound:
                case FormationType.FiveWtPhasedArrayUtForMpa:
                    return VisualizationType.PhasedArrayConventional;
                case FormationType.TotalFocalingMethod:
                    return VisualizationType.TotalFocusingMethod;
                default:
                    throw new ArgumentOutOfRangeException("formationType");
            }
        }
    }
}
