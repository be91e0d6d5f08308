/*
 * Holds the A-scan data source choice (Normal, Gate or Thickness) for one business context group
 * and pushes it into the pipeline configurators. The choice property stores nothing itself: it
 * reads and writes _dataSourceValue through delegates. Writing it outside ApplySetup reconfigures
 * and reapplies the pipeline, raises the setup-changed callback and updates the context selector's
 * read-only flags. Only phased groups whose formation is not Secondary offer all three choices.
 * ApplySetup stores a value without touching the pipeline, and ConfigureDataSource applies it
 * later, forcing Normal unless the state is OpenForSetup.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Interfaces;
using static Minoza.BusinessCore.Pipeline.SourceContextConfiguration;
using Minoza.Model.Data;
using Minoza.Model.File;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using System;
using System.Collections.Generic;
using System.Linq;
using SetupDataSourceType = Minoza.Model.Setup.Enums.DataSourceType;

namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class AscanDataSource : IDisposable
    {
        /// <summary>
        /// Backing value for the choice property's getter and setter; it keeps the user's choice
        /// even when ConfigureDataSource sends Normal to the pipeline in another state.
        /// </summary>
        private DataSourceType _dataSourceValue;
        private readonly ChoiceProperty<DataSourceType> _dataSource;
        /// <summary>
        /// Available items of the choice property, refilled in place by Swap; one item or fewer
        /// makes the property read-only.
        /// </summary>
        private readonly LocalObservableList<DataSourceType> _dataSourceTypes = new LocalObservableList<DataSourceType>(null);
        private IStateMachine _stateMachine;

        private readonly IInternalFormationSettings _formationSettings;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private IChoiceProperty<IThicknessSource> _thicknessSourceProperty;
        private readonly Action _notifyModelSetupChanged;
        /// <summary>
        /// True only inside ApplySetup, so SetDataSource stores the value and returns before
        /// reconfiguring the pipeline or raising the setup-changed callback.
        /// </summary>
        private bool _isApplyingSetup;

        private IContextGroup _businessGroup;
        /// <summary>
        /// Null when the settings, the formation or its value are null, or the formation is not of
        /// this type; InternalContexts is then null and both configure methods return early.
        /// </summary>
        private FormationPhasedArrayConventionalBase PhasedArrayConventionalFormation => _formationSettings?.UltrasoundFormation?.Value as FormationPhasedArrayConventionalBase;
        private IContextCollection InternalContexts => PhasedArrayConventionalFormation?.ContextsAndGates?.Contexts;
        /// <summary>
        /// Second key, next to a ConfigIndex, for looking up this group's configurators in the
        /// pipeline tables.
        /// </summary>
        private uint ID => _businessGroup.ID;

        public IChoiceProperty<DataSourceType> DataSource => _dataSource;

        public AscanDataSource(SetupDataSourceType ascanDataSource,
            IInternalFormationSettings formationSettings,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            IChoiceProperty<IThicknessSource> thicknessSourceProperty,
            Action notifyModelSetupChanged,
            IContextGroup businessGroup)
        {
            _formationSettings = formationSettings;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _thicknessSourceProperty = thicknessSourceProperty;
            _notifyModelSetupChanged = notifyModelSetupChanged;
            _businessGroup = businessGroup;

            // The field assignments above come first because InitializeDataSource reads
            // _businessGroup to fill the available choices.
            InitializeDataSource(ascanDataSource, out _dataSource);
        }

        public void Dispose()
        {
            _dataSource?.Dispose();
        }

        public void OnStateChanged()
        {
            UpdateContextSelectorReadonly();
            UpdateDataSourceReadonly();
        }

        public void SetStateMachine(IStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
            // Both read-only rules depend on whether the state machine is in Modifying, so they
            // are recomputed as soon as it is known.
            OnStateChanged();
        }

        public void ConfigureDataSource(State state, bool applyConfiguration)
        {
            // The stored choice is left as it is; only the value sent to the pipeline may be
            // replaced by Normal.
            var dataSourceValue = GetApplicableDataSourceForGivenState(_dataSourceValue, state);

            if (applyConfiguration)
            {
                ConfigureAndApplyAscanDataSource(dataSourceValue);
            }
            else
            {
                ConfigureAscanDataSource(dataSourceValue);
            }
        }

        public void ApplySetup(SetupDataSourceType dataSource)
        {
            _isApplyingSetup = true;
            // Convert maps the setup enum to the model enum; with the flag set, SetDataSource only
            // stores the result.
            _dataSource.SetValue(dataSource.Convert());
            _isApplyingSetup = false;
        }

        public void UpdateBusinessGroup(IContextGroup group)
        {
            _businessGroup = group;
            // The new group's technology and formation type may offer a different set of choices.
            UpdateAvailableAscanDataSources();
        }

        public void UpdateThicknessSource(IChoiceProperty<IThicknessSource> thicknessSourceProperty)
        {
            _thicknessSourceProperty = thicknessSourceProperty;
        }

        public void OnFormationTypeChanged()
        {
            UpdateAvailableAscanDataSources();
            UpdateDataSourceReadonly();
        }

        private static IEnumerable<DataSourceType> GetAvailableAscanDataSources(Technology groupTechnology, FormationType formationType)
        {
            // Example: a phased group with a primary formation gets Normal, Gate and Thickness; a
            // conventional group or a Secondary formation gets only Normal, which makes the
            // property read-only.
            if (groupTechnology == Technology.Phased && formationType != FormationType.Secondary)
            {
                return new[] { DataSourceType.Normal, DataSourceType.Gate, DataSourceType.Thickness };
            }

            return new[] { DataSourceType.Normal };
        }

        private void UpdateAvailableAscanDataSources()
        {
            var availableDataSources = GetAvailableAscanDataSources(Tool.Converter.ModelEnumsConverter.Convert(_businessGroup.GroupTechnology), _businessGroup.FormationType);
            _dataSourceTypes.Swap(availableDataSources);
        }

        private void ConfigureAndApplyAscanDataSource(DataSourceType dataSourceValue)
        {
            if (InternalContexts?.ContextSelector.Contexts == null)
            {
                return;
            }

            // If the configuration is already applied, its read-only flags are cleared so the
            // configurators accept changes, and ApplyConfiguration runs again afterwards; if it is
            // not applied, the changes stay pending.
            var lockConfig = false;
            if (_businessPipelineConfigurator.IsConfigurationApplied)
            {
                _businessPipelineConfigurator.ClearReadOnlyFlags();
                lockConfig = true;
            }

            ConfigureAscanDataSource(dataSourceValue);

            if (lockConfig)
            {
                _businessPipelineConfigurator.ApplyConfiguration();
            }
        }

        private void ConfigureAscanDataSource(DataSourceType dataSourceValue)
        {
            if (InternalContexts?.ContextSelector.Contexts == null)
            {
                return;
            }

            // The launched C-scan configurator is indexed directly and used without a null check,
            // while the two A-scan configurators are looked up with ContainsKey and skipped when
            // absent.
            var groupPipelineConfigurator = _businessPipelineConfigurator.SingleContextCScanData[(uint)ConfigIndex.LaunchedSingleContextCScanData, ID];
            var ascanConfigurator = _businessPipelineConfigurator.SingleContextAScan.ContainsKey((uint)ConfigIndex.LaunchedSingleContextAScan, ID) ? _businessPipelineConfigurator.SingleContextAScan[(uint)ConfigIndex.LaunchedSingleContextAScan, ID] : null;
            var gblAscanConfigurator = _businessPipelineConfigurator.SingleContextAScan.ContainsKey((uint)ConfigIndex.MergedGpsFinalSingleContextAScan, ID) ? _businessPipelineConfigurator.SingleContextAScan[(uint)ConfigIndex.MergedGpsFinalSingleContextAScan, ID] : null;

            switch (dataSourceValue)
            {
                case DataSourceType.Gate:
                    {
                        // Gate mode: every configurator tracks the context from Gate1 amplitude,
                        // with the Always condition.
                        gblAscanConfigurator?.SetAmplitudeContextTracking(GateID.Gate1, SourceCondition.Always);
                        ascanConfigurator?.SetAmplitudeContextTracking(GateID.Gate1, SourceCondition.Always);
                        groupPipelineConfigurator.SetAmplitudeContextTracking(GateID.Gate1, SourceCondition.Always);
                        break;
                    }
                case DataSourceType.Thickness:
                    {
                        // Thickness with no thickness source selected leaves all configurators
                        // unchanged.
                        if (_thicknessSourceProperty.Value == null)
                        {
                            break;
                        }

                        // With two measures, a thickness source is built from both gate/event
                        // pairs; with only Measure1, a position source is set from that single
                        // gate and event.
                        if (_thicknessSourceProperty.Value.Measure2 != null)
                        {
                            gblAscanConfigurator?.SetThicknessSource(_thicknessSourceProperty.Value.Measure1.Gate, _thicknessSourceProperty.Value.Measure1.Event, _thicknessSourceProperty.Value.Measure2.Gate, _thicknessSourceProperty.Value.Measure2.Event, SourceCondition.Always);
                            ascanConfigurator?.SetThicknessSource(_thicknessSourceProperty.Value.Measure1.Gate, _thicknessSourceProperty.Value.Measure1.Event, _thicknessSourceProperty.Value.Measure2.Gate, _thicknessSourceProperty.Value.Measure2.Event, SourceCondition.Always);
                            groupPipelineConfigurator.SetThicknessSource(_thicknessSourceProperty.Value.Measure1.Gate, _thicknessSourceProperty.Value.Measure1.Event, _thicknessSourceProperty.Value.Measure2.Gate, _thicknessSourceProperty.Value.Measure2.Event, SourceCondition.Always);
                        }
                        else
                        {
                            gblAscanConfigurator?.SetPositionSource(_thicknessSourceProperty.Value.Measure1.Gate, _thicknessSourceProperty.Value.Measure1.Event, SourceCondition.Always);
                            ascanConfigurator?.SetPositionSource(_thicknessSourceProperty.Value.Measure1.Gate, _thicknessSourceProperty.Value.Measure1.Event, SourceCondition.Always);
                            groupPipelineConfigurator.SetPositionSource(_thicknessSourceProperty.Value.Measure1.Gate, _thicknessSourceProperty.Value.Measure1.Event, SourceCondition.Always);
                        }
                        break;
                    }
                default:
                    {
                        // Normal, and any other value, pins the source to the context currently
                        // selected in the context selector.
                        var contextId = InternalContexts.ContextSelector.Contexts.Value.ID;
                        gblAscanConfigurator?.SetContextSourceNormal(contextId);
                        ascanConfigurator?.SetContextSourceNormal(contextId);
                        groupPipelineConfigurator.SetContextSourceNormal(contextId);
                        break;
                    }
            }
        }

        private static DataSourceType GetApplicableDataSourceForGivenState(DataSourceType expectedDataSource, State state)
        {
            // Example: Gate in OpenForSetup stays Gate; Gate in any other state becomes Normal.
            if (state != State.OpenForSetup)
            {
                return DataSourceType.Normal;
            }

            return expectedDataSource;
        }

        #region PresentationChoiceProperty
        private DataSourceType GetDataSource()
        {
            return _dataSourceValue;
        }

        private void SetDataSource(DataSourceType value)
        {
            // The value is stored before the early return, so ApplySetup still updates what the
            // getter reports.
            _dataSourceValue = value;

            if (_isApplyingSetup)
            {
                return;
            }

            // Order matters: configure and apply first, then notify, then update the selector
            // flags, which read the new value back through the getter.
            ConfigureAndApplyAscanDataSource(_dataSourceValue);
            _notifyModelSetupChanged();
            UpdateContextSelectorReadonly();;
        }
        #endregion

        #region Initialization
        private void InitializeDataSource(SetupDataSourceType dataSource, out ChoiceProperty<DataSourceType> dataSourceProperty)
        {
            // The choice list is filled before the property is built, so the builder receives it
            // with its items already in place.
            UpdateAvailableAscanDataSources();
            _dataSourceValue = dataSource.Convert();

            PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<DataSourceType>();
            // The property is wired to the getter and setter delegates and to the shared choice
            // list.
            dataSourceProperty =
                PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<DataSourceType>()
                    .SetAvailableItems(_dataSourceTypes)
                    .SetValue(new DelegatedValueAccessor<DataSourceType>(GetDataSource, SetDataSource))
                    .BuildResult("DataSource");

            // No state machine is set yet, so only the number of available choices decides
            // read-only here.
            UpdateDataSourceReadonly();
        }

        private void UpdateDataSourceReadonly()
        {
            // Read-only while Modifying or when fewer than two choices exist; with no state
            // machine, only the count applies.
            _dataSource.IsReadOnly = _stateMachine?.CurrentState == State.Modifying || _dataSourceTypes.Count <= 1;
        }

        private void UpdateContextSelectorReadonly()
        {
            if (InternalContexts == null)
                return;

            // Angle and VPA selection are locked while the source is Gate or Thickness, except in
            // Modifying; this applies only when the selector is a concrete ContextSelector.
            var modifying = _stateMachine != null && _stateMachine.CurrentState == State.Modifying;
            if (InternalContexts.ContextSelector is ContextSelector selector)
            {
                selector.IsAngleReadOnly = _dataSource.Value != DataSourceType.Normal && !modifying;
                selector.IsVpaReadOnly = _dataSource.Value != DataSourceType.Normal && !modifying;
            }
        }
        #endregion
    }
}
