/*
 * Keeps a percentage-mode value bounded from 100 to 800 in steps of 100, exposes it as a numeric
 * property, and keeps it in line with the selected group's formation type. Writes through the
 * property reach SetPercentageMode, which stores the value, remembers the last 200 or 800 choice,
 * notifies the groups, resets palette zoom and clears pipeline data during acquisition. Two change
 * triggers follow the selected group and that group's formation type. Switching to total focusing
 * forces 100, and switching away restores the remembered phased-array value. Set marks its writes
 * as setup restores, which skips the acquisition pause and tells the groups not to trigger an
 * update.
 */
using System;
using BaseUtil.Net;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.UltrasoundTechnology
{
    internal class PercentageMode
    {
        private readonly BoundedValue<double> _percentageModeValue;
        private readonly NumericProperty<double> _property;
        private readonly IInternalGroups _groups;
        private IGroup _currentGroup;
        private readonly Func<ScopeWrapper> _pauseAcquisitionScopeWrapperGetter;
        private readonly IZoomCommand _zoomCommand;
        private readonly IDataPipeline _dataPipeline;
        private double _percentageMode;
        private const double TotalFocusingMethodPercentageMode = 100.0;
        private const double TwoHundredPercentPhasedArrayConventional = 200.0;
        private const double EightHundredPercentPhasedArrayConventional = 800.0;
        private const double DefaultPhasedArrayConventionalPercentageMode = 200.0;
        private bool _isTotalFocusingMethodFormation;
        private PropertyChangeActionTrigger _currentGroupChangeTrigger;
        private PropertyChangeActionTrigger _formationTypeChangeTrigger;

        public INumericProperty<double> PercentageModeProperty => _property;
        /// <summary>
        /// Starts at 200 and is overwritten only by writes of 200 or 800, so it always holds one of
        /// those two values.
        /// </summary>
        private double LastPhasedArrayConventionalPercentageMode { get; set; }
        /// <summary>
        /// False only while Set runs; SetPercentageMode then uses the no-op scope and passes false
        /// to the groups.
        /// </summary>
        private bool _needToTriggerUpdate = true;

        public PercentageMode(double value, IInternalGroups groups, Func<ScopeWrapper> pauseAcquisitionScopeWrapperGetter, IZoomCommand zoomCommand, IDataPipeline dataPipeline)
        {
            groups.ThrowIfNull(nameof(groups));
            zoomCommand.ThrowIfNull(nameof(zoomCommand));
            dataPipeline.ThrowIfNull(nameof(dataPipeline));
            if (pauseAcquisitionScopeWrapperGetter == null)
            {
                // A null getter becomes one returning the no-op scope, so the using block in
                // SetPercentageMode always has a scope to dispose.
                pauseAcquisitionScopeWrapperGetter = () => EmptyScopeWrapper;
            }
            LastPhasedArrayConventionalPercentageMode = DefaultPhasedArrayConventionalPercentageMode;
            _percentageMode = value;
            _groups = groups;
            _currentGroup = _groups.CurrentSelection.Value;
            _pauseAcquisitionScopeWrapperGetter = pauseAcquisitionScopeWrapperGetter;
            _zoomCommand = zoomCommand;
            _dataPipeline = dataPipeline;

            _percentageModeValue = ValueBuilderPool.Instance
                .GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                .SetValue(() => _percentageMode, SetPercentageMode)
                .SetFullBoundary(TotalFocusingMethodPercentageMode, EightHundredPercentPhasedArrayConventional)
                .SetFixedResolution(TotalFocusingMethodPercentageMode)
                .SetUnitType(UnitType.NoUnit)
                .BuildResult("PercentageModeProperty_Value");

            _property = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                .SetSourceValue(_percentageModeValue)
                .AddUnitParameters(UnitType.NoUnit, new[] { TotalFocusingMethodPercentageMode }, TotalFocusingMethodPercentageMode, 0)
                .SetUnit(UnitType.NoUnit)
                .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                .BuildResult("PercentageModeProperty_Property");
            _property.UpdateDebugInformation(GetType().FullName, ".ctor");

            _currentGroupChangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                _groups.CurrentSelection, OnCurrentGroupPropertyChanged);
            // This trigger watches the formation type of the group captured above;
            // OnCurrentGroupPropertyChanged replaces it whenever the selection changes.
            _formationTypeChangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                _currentGroup.FormationSettings.Type, OnCurrentGroupFormationTypePropertyChanged);
        }

        internal void Set(double setupValue)
        {
            _needToTriggerUpdate = false;
            _percentageModeValue.Value = setupValue;
            _needToTriggerUpdate = true;
        }

        internal double ExtractSetup()
        {
            return PercentageModeProperty.Value;
        }

        private void SetPercentageMode(double value)
        {
            // The pause scope encloses every step below, so the groups, zoom and pipeline are all
            // updated before acquisition resumes.
            using (_needToTriggerUpdate ? _pauseAcquisitionScopeWrapperGetter() : EmptyScopeWrapper)
            {
                _percentageMode = value;
                // Writing 800 stores 800 here, while writing 300 or 100 leaves the remembered
                // value unchanged.
                RememberPhasedArrayChoice(value);
                _groups.OnPercentageModeChanged(value, _needToTriggerUpdate);
                _zoomCommand.ResetAllPaletteZoomAndPan();
                if (StateMachineAccessor.Instance.IsInAcquisitionState.Value)
                {
                    // Outside the acquisition state, pipeline data is kept.
                    _dataPipeline.ClearData();
                }
            }
        }

        private static readonly ScopeWrapper EmptyScopeWrapper = new ScopeWrapper(() => { }, () => { });

        private void RememberPhasedArrayChoice(double value)
        {
            if (ValueIsAPhasedArrayConventionalPercentageMode(value))
            {
                LastPhasedArrayConventionalPercentageMode = value;
            }
        }

        private static bool ValueIsAPhasedArrayConventionalPercentageMode(double value)
        {
            // Approximate equality is used because the value is a double that has passed through
            // the bounded value.
            return Comparison.AreApproximatelyEqual(EightHundredPercentPhasedArrayConventional, value)
                || Comparison.AreApproximatelyEqual(TwoHundredPercentPhasedArrayConventional, value);
        }

        private void OnCurrentGroupPropertyChanged(IGroup newGroup)
        {
            // Disposing first stops the previous group's formation type from calling back into
            // this instance.
            _formationTypeChangeTrigger?.Dispose();

            // The group is re-read from CurrentSelection, and the newGroup argument is not used.
            _currentGroup = _groups.CurrentSelection.Value;

            _formationTypeChangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                _currentGroup.FormationSettings.Type, OnCurrentGroupFormationTypePropertyChanged);
        }

        private void OnCurrentGroupFormationTypePropertyChanged(FormationType newType)
        {
            UpdateIsTotalFocusingMethodFormation();
        }

        private void UpdateIsTotalFocusingMethodFormation()
        {
            // Formation type is read from the group tracked at that moment, which is the selected
            // one after the last selection change.
            _isTotalFocusingMethodFormation = _currentGroup.FormationSettings.Type.Value.Equals(
                FormationType.TotalFocusingMethod);

            if (_isTotalFocusingMethodFormation)
            {
                // Total focusing allows only 100, which is also the lower bound of the value.
                Set(TotalFocusingMethodPercentageMode);
            }
            else
            {
                // The reference amplitude is read before Set so that any change caused by the mode
                // switch can be undone afterwards. For example, if it was 80 and the switch back
                // to 200 changed it, it is written back as 80.
                double previousReferenceAmplitude = _currentGroup.AmplitudeSettings.ReferenceAmplitude.Value;
                Set(LastPhasedArrayConventionalPercentageMode);
                // The amplitude is written back only when the property is writable; otherwise the
                // value left after Set stays.
                if (!_currentGroup.AmplitudeSettings.ReferenceAmplitude.IsReadOnly)
                {
                    _currentGroup.AmplitudeSettings.ReferenceAmplitude.Value = previousReferenceAmplitude;
                }
            }
        }
    }
}
