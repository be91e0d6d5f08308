/*
 * Keeps one configurable alarm for the model layer: a set of selected groups, a first condition,
 * an optional second condition joined by a boolean operator, an enabled flag and output settings
 * held by AlarmOutputs. Each user-facing property is backed by a private field plus a
 * getter/setter delegate, so every write runs an Update* method that recomputes the two condition
 * choice lists, pushes the new state into the business-layer alarm with the same ID in each
 * selected group, and calls the setup-changed callback. Per-group handlers track thickness source,
 * thickness limits, gate enablement and the business alarm's own Enabled flag, and are added and
 * removed as the group selection changes. ApplySetup and ExtractSetup convert between this state
 * and AlarmSetup.
 */
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Alarm;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using IBusinessAlarm = Minoza.BusinessCore.Alarm.IAlarm;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;
using Technology = Minoza.Model.UltrasoundTechnology.Technology;

namespace Minoza.Model.Alarm
{
    internal sealed class Alarm : IAlarm, IDisposable
    {
        /// <summary>
        /// The order of steps matters: the enabled value must exist before the groups are read,
        /// because unknown group IDs switch it off. The first condition and the has-second flag
        /// must be set before the second condition's fallback is chosen. The handler dictionary
        /// must exist before RegisterGroup runs.
        /// </summary>
        public Alarm(AlarmSetup alarmSetup, IObservableReadOnlyList<IInternalGroup> groups, IReadOnlyList<IAlarmCondition> availableAlarmConditions, Action notifyModelSetupChanged)
        {
            notifyModelSetupChanged.ThrowIfNull();

            _notifyModelSetupChanged = notifyModelSetupChanged;
            ID = new AlarmIdentifier(alarmSetup.ID);
            _allAlarmConditions = availableAlarmConditions;
            _internalGroups = groups;
            _registeredGroups = new Dictionary<IInternalGroup, GroupGateCollectionObserver>();

            InitializeEnable(alarmSetup.IsEnabled, out _isEnabledProperty, out _isEnabledValue);
            _groupsProperty = InitializeGroupsProperty(alarmSetup.SelectedGroupIDs);
            _firstAvailableConditions = InitializeAvailableConditions();
            _secondAvailableConditions = InitializeAvailableConditions();
            InitializeFirstConditionProperty(GetFirstConditionFromSetup(alarmSetup.AlarmConditions), out _firstConditionProperty, out _firstConditionValue);
            InitializeHasSecondConditionProperty(GetHasSecondConditionFromSetup(alarmSetup.AlarmConditions), out _hasSecondConditionProperty, out _hasSecondConditionValue);
            InitializeSecondConditionProperty(GetSecondConditionFromSetup(alarmSetup.AlarmConditions), out _secondConditionProperty, out _secondConditionValue);
            _secondAvailableConditions.Remove(_firstCondition);
            if (_hasSecondCondition)
            {
                _firstAvailableConditions.Remove(_secondCondition);
            }
            InitializeOperatorProperty(alarmSetup.Operator.Convert(), out _operatorProperty, out _operatorValue);
            // AlarmOutputs receives the live selected-groups collection, so the groups property
            // has to be built before this line.
            _alarmOutputs = new AlarmOutputs(ID, alarmSetup, groups, Groups.SelectedValues, notifyModelSetupChanged);

            // With no selected group, the enabled flag is forced off and locked. Business alarms
            // are then written once before any event handler is attached.
            UpdateAlarmAvailability();
            UpdateBusinessAlarms();

            _thicknessSourceEventHandlers = new Dictionary<IInternalGroup, PropertyChangedEventHandler>();
            // Groups chosen from setup are registered here one by one. The collection-changed
            // subscription is added only afterwards, so later selection edits are handled
            // incrementally.
            foreach (IGroup group in Groups.SelectedValues)
            {
                // First matches by reference and throws InvalidOperationException if the selected
                // group is not in the internal group list.
                IInternalGroup interngroup = _internalGroups.First(cg => cg == group);
                RegisterGroup(interngroup);
            }
            Groups.SelectedValues.CollectionChanged += OnSelectedGroupsChanged;
        }

        public void Dispose()
        {
            // Detaches every per-group handler and gate observer that RegisterGroup attached.
            UnregisterAllGroups();
        }

        /// <summary>
        /// Builds a fresh list each call; a condition whose IsReadOnly value is true, for example
        /// because its gate is disabled, is left out.
        /// </summary>
        private LocalObservableList<IAlarmCondition> InitializeAvailableConditions()
        {
            LocalObservableList<IAlarmCondition> availableConditions = new LocalObservableList<IAlarmCondition>();
            foreach (IAlarmCondition condition in _allAlarmConditions)
            {
                if (!condition.IsReadOnly.Value)
                {
                    availableConditions.Add(condition);
                }
            }
            return availableConditions;
        }

        /// <summary>
        /// Makes currentConditions match availableConditions in place rather than replacing it,
        /// because the list object is the live choice source of a condition property. Example:
        /// available {A,B,C}, current {B,D} gives current {B,A,C}. D is removed, while A and C are
        /// appended in the order of availableConditions.
        /// </summary>
        private void UpdateListAvailableConditions(LocalObservableList<IAlarmCondition> availableConditions, LocalObservableList<IAlarmCondition> currentConditions)
        {
            List<IAlarmCondition> conditionsToAdd = availableConditions.Except(currentConditions).ToList();

            // The leftovers are materialized into a separate list before any removal, so the loop
            // never enumerates the collection it is changing.
            foreach (IAlarmCondition condition in new List<IAlarmCondition>(currentConditions.Except(availableConditions).ToList()))
            {
                currentConditions.Remove(condition);
            }

            foreach (IAlarmCondition condition in conditionsToAdd)
            {
                currentConditions.Add(condition);
            }
        }

        internal void ApplySetup(AlarmSetup alarmSetup)
        {
            //Note :On diminue la perf en faisant ça mais ça permet de s'assurer que l'alarme ne se déclenche pas à chaud
            //       sans passer par le UpdateIsEnabled.
            _isEnabledValue.Value = false;
            // Clearing and refilling the selection raises CollectionChanged, so
            // OnSelectedGroupsChanged unregisters the old groups and registers the new ones.
            _groupsProperty.SelectedValues.Clear();
            AddSelectedGroupFromSetup(alarmSetup.SelectedGroupIDs, _groupsProperty.SelectedValues);

            // Gate availability is refreshed before the conditions are assigned, so the choice
            // lists already reflect which gates are enabled.
            UpdateAlarmGateFromsetupAlarmCondition(alarmSetup.AlarmConditions);
            _firstConditionValue.Value = GetFirstConditionFromSetup(alarmSetup.AlarmConditions);
            _hasSecondConditionValue.Value = GetHasSecondConditionFromSetup(alarmSetup.AlarmConditions);
            _secondConditionValue.Value = GetSecondConditionFromSetup(alarmSetup.AlarmConditions);
            _operatorValue.Value = alarmSetup.Operator.Convert();
            _alarmOutputs.ApplySetup(alarmSetup);
            // Enabled is restored last, after all conditions and outputs are in place.
            _isEnabledValue.Value = alarmSetup.IsEnabled;
        }
        /// <summary>
        /// Only the gate of the first setup condition is looked up, in the current C-scan gate
        /// selector of each selected group. A group without a formation or selector yields null,
        /// and UpdateAlarmGateAvailable ignores null.
        /// </summary>
        public void UpdateAlarmGateFromsetupAlarmCondition(List<AlarmConditionSetup> alarmConditionSetup)
        {
            if (alarmConditionSetup == null || alarmConditionSetup.Count == 0)
                return;
            foreach (IGroup group in _groupsProperty.SelectedValues)
            {
                IGate gate = group.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.GetCurrentGateSelector()?.AvailableValues.FirstOrDefault(cg => cg.ID == alarmConditionSetup[0].GateID);
                UpdateAlarmGateAvailable(gate);
            }
        }
        internal AlarmSetup ExtractSetup()
        {
            // Groups of PHASEDARRAY_RF technology are never written to the selected IDs, matching
            // the filter used when loading them.
            return new AlarmSetup()
            {
                ID = ID.ToUint(),
                AlarmConditions = ExtractAlarmConditionsToSetup(),
                CountToRaise = _alarmOutputs.CountToRaise.Value,
                Delay = _alarmOutputs.Delay.Value,
                HoldTime = _alarmOutputs.HoldTime.Value,
                IsBuzzerEnabled = _alarmOutputs.IsBuzzerEnabled.Value,
                IsDigitalOutputEnabled = _alarmOutputs.IsDigitalOutputEnabled.Value,
                IsEnabled = _isEnabled,
                Operator = SetupEnumsConverter.Convert(_operator),
                SelectedGroupIDs = new List<uint>(from x in Groups.SelectedValues where x.GroupTechnology.Value != Technology.PHASEDARRAY_RF select x.ID)
            };
        }

        /// <summary>
        /// Always holds the first condition. A second entry is added only when the second condition
        /// is on, so the count written here is what GetHasSecondConditionFromSetup reads back (two
        /// means a second condition).
        /// </summary>
        private List<AlarmConditionSetup> ExtractAlarmConditionsToSetup()
        {
            List<AlarmConditionSetup> conditions = new List<AlarmConditionSetup>{GetSetupCondition(_firstCondition)};

            if (_hasSecondCondition)
            {
                conditions.Add(GetSetupCondition(_secondCondition));
            }
            return conditions;
        }

        /// <summary>
        /// A gate-based condition fills GateID and IsSignaled and leaves the thickness type null. A
        /// thickness-based condition fills only the thickness type, so IsSameCondition can tell the
        /// two kinds apart on reload.
        /// </summary>
        private AlarmConditionSetup GetSetupCondition(IAlarmCondition condition)
        {
            return new AlarmConditionSetup()
            {
                GateID = condition.GateCondition?.GateId,
                IsSignaled = condition.GateCondition?.IsSignaled,
                ThicknessLimitType = condition.ThicknessCondition.HasValue ? SetupEnumsConverter.Convert(condition.ThicknessCondition.Value) : (Setup.Enums.ThicknessLimitType?)null
            };
        }

        /// <summary>
        /// Without selected groups, the alarm is switched off while the property is still writable,
        /// and only then locked. Once a group is selected again, the lock is lifted but the value
        /// stays off.
        /// </summary>
        private void UpdateAlarmAvailability()
        {
            if (_groupsProperty.SelectedValues.Count == 0)
            {
                if (!IsEnabled.IsReadOnly)
                {
                    IsEnabled.Value = false;
                    _isEnabledProperty.IsReadOnly = true;
                }
            }
            else
            {
                if (IsEnabled.IsReadOnly)
                {
                    _isEnabledProperty.IsReadOnly = false;
                }
            }
        }

        /// <summary>
        /// The lambda captures the group so the handler knows which group changed. It is kept in
        /// the dictionary so the same delegate instance can be removed later. Dictionary.Add throws
        /// if the group is already present, so a group must be unregistered before it is registered
        /// again.
        /// </summary>
        private void RegisterThicknessSourceEvent(IInternalGroup internalGroup)
        {
            IReadOnlyChoiceProperty<IThicknessSource> thicknessSource = internalGroup.ThicknessSource;
            if (thicknessSource == null)
                return;
            PropertyChangedEventHandler thicknessSourceHandler = (sender, args) => OnThicknessSourceChanged(internalGroup);
            _thicknessSourceEventHandlers.Add(internalGroup, thicknessSourceHandler);
            thicknessSource.PropertyChanged += thicknessSourceHandler;
        }

        private void UnregisterThicknessSourceEvent(IInternalGroup internalGroup)
        {
            PropertyChangedEventHandler thicknessSourceHandler;
            // Groups that were never registered, for example because they had no thickness source,
            // are ignored.
            if (_thicknessSourceEventHandlers.TryGetValue(internalGroup, out thicknessSourceHandler))
            {
                IChoiceProperty<IThicknessSource> thicknessSource = internalGroup.ThicknessSource;
                if (thicknessSource != null)
                    thicknessSource.PropertyChanged -= thicknessSourceHandler;
                _thicknessSourceEventHandlers.Remove(internalGroup);
            }
        }

        /// <summary>
        /// The same method instance is attached to both limits. Because no per-group delegate is
        /// needed, no bookkeeping is kept for it.
        /// </summary>
        private void RegisterThicknessSettingsEvents(IInternalGroup internalGroup)
        {
            IThicknessSettings thicknessSettings = internalGroup.ThicknessSettings;
            if (thicknessSettings != null)
            {
                thicknessSettings.ThicknessMinimum.PropertyChanged += OnThicknessMinMaxChanged;
                thicknessSettings.ThicknessMaximum.PropertyChanged += OnThicknessMinMaxChanged;
            }
        }

        private void UnregisterThicknessSettingsEvents(IInternalGroup internalGroup)
        {
            IThicknessSettings thicknessSettings = internalGroup.ThicknessSettings;
            if (thicknessSettings != null)
            {
                thicknessSettings.ThicknessMinimum.PropertyChanged -= OnThicknessMinMaxChanged;
                thicknessSettings.ThicknessMaximum.PropertyChanged -= OnThicknessMinMaxChanged;
            }
        }

        private void RegisterBusinessAlarmEnabledEvent(IInternalGroup internalGroup)
        {
            // The business alarm is found by comparing its ID cast to long with this alarm's ID; a
            // group without a matching alarm attaches nothing.
            RegisterBusinessAlarmEnabledEvent(
                internalGroup.BusinessPhasedArrayConventionalGroup.Alarms.FirstOrDefault(a => (long)a.ID == ID.ToInt()));
        }

        private void RegisterBusinessAlarmEnabledEvent(IBusinessAlarm businessAlarm)
        {
            if (businessAlarm != null)
            {
                businessAlarm.Enabled.ValueChanged += OnBusinessAlarmEnabledChanged;
            }
        }

        private void UnregisterBusinessAlarmEnabledEvent(IInternalGroup internalGroup)
        {
            // The null-conditional operator lets groups that have no business group still
            // unregister without throwing.
            UnregisterBusinessAlarmEnabledEvent(internalGroup.BusinessPhasedArrayConventionalGroup
                ?.Alarms.FirstOrDefault(a => (long)a.ID == ID.ToInt()));
        }

        private void UnregisterBusinessAlarmEnabledEvent(IBusinessAlarm businessAlarm)
        {
            if (businessAlarm != null)
            {
                businessAlarm.Enabled.ValueChanged -= OnBusinessAlarmEnabledChanged;
            }
        }

        /// <summary>
        /// Takes the first alarm condition that matches the setup entry; when none matches, the
        /// caller's fallback is returned unchanged.
        /// </summary>
        private IAlarmCondition ConvertFromSetupCondition(AlarmConditionSetup setupCondition, IAlarmCondition fallbackCondition)
        {
            return _allAlarmConditions.Any(condition => IsSameCondition(condition, setupCondition))
                ? _allAlarmConditions.First(condition => IsSameCondition(condition, setupCondition))
                : fallbackCondition;
        }

        /// <summary>
        /// Gate conditions take precedence. A condition that has a gate matches only a setup entry
        /// carrying both a gate ID and an IsSignaled flag equal to its own. Otherwise thickness
        /// limit types are compared after conversion, and a condition of neither kind never
        /// matches.
        /// </summary>
        private bool IsSameCondition(IAlarmCondition condition, AlarmConditionSetup setupCondition)
        {
            if (condition.GateCondition != null)
            {
                return (setupCondition.GateID.HasValue &&
                        setupCondition.IsSignaled.HasValue &&
                        condition.GateCondition.GateId == setupCondition.GateID &&
                        condition.GateCondition.IsSignaled == setupCondition.IsSignaled
                    );
            }
            if (condition.ThicknessCondition.HasValue &&
                setupCondition.ThicknessLimitType.HasValue)
            {
                return
                    (condition.ThicknessCondition == setupCondition.ThicknessLimitType.Value.Convert())
                    ;
            }
            return false;
        }

        private void OnThicknessMinMaxChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof yields "Value" whatever the generic argument, so only changes of the limit's
            // value trigger a rewrite of all business alarms.
            if (e.PropertyName == nameof(IValueProperty<bool>.Value))
                UpdateBusinessAlarms();
        }

        /// <summary>
        /// Only thickness-based conditions depend on the thickness source, so gate conditions are
        /// left as they are. If either business condition is read-only, nothing is written.
        /// </summary>
        private void OnThicknessSourceChanged(IInternalGroup internalGroup)
        {
            if (internalGroup.ThicknessSource.Value == null)
                return;

            IBusinessAlarm businessAlarm =
                internalGroup.BusinessPhasedArrayConventionalGroup.Alarms.First(alarm => (long)alarm.ID == ID.ToInt());
            if (businessAlarm.FirstCondition.IsReadOnly || businessAlarm.SecondCondition.IsReadOnly)
                return;

            if (_firstCondition.ThicknessCondition.HasValue)
                businessAlarm.FirstCondition.Value = CreateBusinessCondition(_firstCondition, internalGroup.ThicknessSource.Value);
                
            if (_hasSecondCondition)
            {
                if (_secondCondition.ThicknessCondition.HasValue)
                    businessAlarm.SecondCondition.Value = CreateBusinessCondition(_secondCondition, internalGroup.ThicknessSource.Value);
            }
        }

        /// <summary>
        /// Copies the business alarm's Enabled flag back into this alarm for each selected group.
        /// Writing IsEnabled goes through UpdateIsEnabled, which detaches this handler from each
        /// business alarm while writing to it, so the update does not come back here.
        /// </summary>
        private void OnBusinessAlarmEnabledChanged(object sender, EventArgs e)
        {
            foreach (IGroup group in Groups.SelectedValues)
            {
                IBusinessAlarm businessAlarm = _internalGroups.First(cg => cg == group).BusinessPhasedArrayConventionalGroup.Alarms.First(alarm => (long)alarm.ID == ID.ToInt());
                if (IsEnabled.Value != businessAlarm.Enabled.Value)
                {
                    IsEnabled.Value = businessAlarm.Enabled.Value;
                }
            }
        }
        private void OnGateEnabledChanged(IGate referenceGate)
        {
            UpdateAlarmGateAvailable(referenceGate);
        }

        /// <summary>
        /// The first list is rebuilt before the second, and both are rebuilt before the business
        /// alarms are written, so the pushed conditions match the current choices.
        /// </summary>
        private void UpdateConditions()
        {
            UpdateFirstConditions();
            UpdateSecondConditions();
            UpdateBusinessAlarms();
        }

        /// <summary>
        /// The first list drops the chosen second condition and any other condition on the same
        /// gate, but only while a second condition is on.
        /// </summary>
        private void UpdateFirstConditions()
        {
            LocalObservableList<IAlarmCondition> availableConditions = InitializeAvailableConditions();
            UpdateListAvailableConditions(availableConditions, _firstAvailableConditions);
            if (_hasSecondCondition)
            {
                _firstAvailableConditions.Remove(_secondCondition);
                UpdateSameGateCondition(_secondCondition, _firstAvailableConditions);
            }
        }

        private void UpdateSecondConditions()
        {
            LocalObservableList<IAlarmCondition> availableConditions = InitializeAvailableConditions();
            UpdateListAvailableConditions(availableConditions, _secondAvailableConditions);
            // The second list always drops the current first condition and any other condition on
            // that gate, whether or not a second condition is on.
            _secondAvailableConditions.Remove(_firstCondition);
            UpdateSameGateCondition(_firstCondition, _secondAvailableConditions);
        }

        /// <summary>
        /// Thickness conditions carry no gate and are skipped. For a gate condition, the first
        /// remaining entry on the same gate ID is removed, so both slots never test the same gate.
        /// </summary>
        private void UpdateSameGateCondition(IAlarmCondition otherGateCondition, LocalObservableList<IAlarmCondition> availableConditions)
        {
            if (otherGateCondition.GateCondition != null)
            {
                IAlarmCondition alarmGateConditionToRemove = availableConditions.FirstOrDefault(x =>
                    x.GateCondition != null && x.GateCondition.GateId == otherGateCondition.GateCondition.GateId);
                if (alarmGateConditionToRemove != null)
                {
                    // Remove the condition on the same Gate
                    availableConditions.Remove(alarmGateConditionToRemove);
                }
            }
        }

        /// <summary>
        /// A null gate is ignored. The gate's numeric ID is cast to GateID, and all condition lists
        /// and business alarms are then recomputed.
        /// </summary>
        private void UpdateAlarmGateAvailable(IGate gateId)
        {
            if (gateId == null)
                return;
            UpdateAlarmConditionsAvailable((GateID)gateId.ID);
            UpdateConditions();
        }

        /// <summary>
        /// The flag turns false only when a selected group has this gate and that gate is disabled.
        /// Groups lacking the gate or a formation don't count. Example: group A has gate enabled
        /// and group B has it disabled, so every condition on that gate becomes read-only and drops
        /// out of the choice lists.
        /// </summary>
        private void UpdateAlarmConditionsAvailable(GateID gateId)
        {
            bool areAllSelectedGroupContainGate = true;
            foreach (IGroup group in Groups.SelectedValues)
            {
                IGate gate = group.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.GetCurrentGateSelector()?.AvailableValues.FirstOrDefault(g => g.ID == (uint)gateId);
                if (gate != null && !gate.IsEnabled.Value)
                {
                    areAllSelectedGroupContainGate = false;
                    break;
                }
            }

            foreach (IAlarmCondition alarmCondition in _allAlarmConditions)
            {
                if (alarmCondition.GateCondition?.GateId == (uint)gateId)
                {
                    alarmCondition.IsReadOnly.Value = !areAllSelectedGroupContainGate;
                }
            }
        }

        private void OnSelectedGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A move keeps the same members, so no registration or availability change is needed.
            if (e.Action == NotifyCollectionChangedAction.Move)
                return;

            if (e.NewItems != null)
            {
                UpdateNewSelectedGroups(e.NewItems);
            }
            if (e.OldItems != null)
            {
                UnregisterUnselectedGroups(e.OldItems);
            }
            // A reset carries no OldItems, so every registered group is detached here instead.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                UnregisterAllGroups();
            }
            // Gate availability is recomputed for every GateID value, because the change may have
            // added or removed groups holding any gate.
            foreach (GateID gateId in Enum.GetValues(typeof(GateID)).Cast<GateID>())
            {
                UpdateAlarmConditionsAvailable(gateId);
            }
            UpdateConditions();
            UpdateAlarmAvailability();
        }

        private void UpdateNewSelectedGroups(IEnumerable newItems)
        {
            // PHASEDARRAY_RF groups are skipped. Each other new group first receives the current
            // configuration, and only then gets its handlers.
            foreach (IGroup group in newItems)
            {
                // Registration of BusinessAlarm for NDT Group
                IInternalGroup internalGroup = _internalGroups.Where(cg => cg.GroupTechnology.Value != Technology.PHASEDARRAY_RF).FirstOrDefault(cg => cg == group);
                if (internalGroup != null)
                {
                    UpdateBusinessAlarm(internalGroup);
                    RegisterGroup(internalGroup);
                }
            }
        }

        private void UpdateBusinessAlarms()
        {
            // Groups whose formation type is TOFD are not written to.
            foreach (IGroup group in Groups.SelectedValues.Where(x => x.FormationSettings.Type.Value != FormationType.TOFD))
            {
                IInternalGroup internalGroup = _internalGroups.First(cg => cg == group);
                UpdateBusinessAlarm(internalGroup);
            }
        }

        private void UnregisterAllGroups()
        {
            // The keys are copied first because UnregisterGroup removes entries from the
            // dictionary during the loop.
            foreach (IInternalGroup internalGroup in new List<IInternalGroup>(_registeredGroups.Keys))
            {
                UnregisterGroup(internalGroup);
            }
            _thicknessSourceEventHandlers.Clear();
        }

        /// <summary>
        /// The gate observer is stored per group so UnregisterGroup can stop it. A second
        /// registration of the same group throws in Dictionary.Add.
        /// </summary>
        private void RegisterGroup(IInternalGroup internalGroup)
        {
            RegisterThicknessSourceEvent(internalGroup);
            RegisterBusinessAlarmEnabledEvent(internalGroup);
            RegisterThicknessSettingsEvents(internalGroup);
            GroupGateCollectionObserver gateCollectionObserver = new GroupGateCollectionObserver(internalGroup);
            gateCollectionObserver.GateEnabledChanged += OnGateEnabledChanged;
            _registeredGroups.Add(internalGroup, gateCollectionObserver);
        }


        private void UnregisterGroup(IInternalGroup internalGroup)
        {
            GroupGateCollectionObserver gateCollectionObserver;
            // Unknown groups are a no-op, so unregistering twice does nothing.
            if (_registeredGroups.TryGetValue(internalGroup, out gateCollectionObserver))
            {
                _registeredGroups[internalGroup].StopObserving();
                UnregisterThicknessSourceEvent(internalGroup);
                UnregisterBusinessAlarmEnabledEvent(internalGroup);
                UnregisterThicknessSettingsEvents(internalGroup);
                _registeredGroups.Remove(internalGroup);
            }
        }

        private void UnregisterUnselectedGroups(IEnumerable oldItems)
        {
            // Each old item is cast to IInternalGroup by the foreach.
            foreach (IInternalGroup internalGroup in oldItems)
            {
                UnregisterGroup(internalGroup);
            }
        }

        private void UpdateBusinessAlarm(IInternalGroup internalGroup)
        { 
            // Groups with no business group or no thickness source are left untouched, because
            // CreateBusinessCondition needs the source for thickness conditions.
            if (internalGroup.BusinessPhasedArrayConventionalGroup == null || internalGroup.ThicknessSource.Value == null)
                return;

            IBusinessAlarm businessAlarm =
                internalGroup.BusinessPhasedArrayConventionalGroup.Alarms.First(alarm => (long)alarm.ID == ID.ToInt());
            IThicknessSource thicknessSource = internalGroup.ThicknessSource.Value;

            // SecondConditionEnabled is written under the first condition's read-only check, so a
            // locked first condition also leaves that flag unchanged.
            if (!businessAlarm.FirstCondition.IsReadOnly)
            {
                businessAlarm.FirstCondition.Value = CreateBusinessCondition(FirstCondition.Value, thicknessSource);
                businessAlarm.SecondConditionEnabled.Value = HasSecondCondition.Value;
            }

            // The operator and second condition are written only when a second condition is on;
            // when it is off, the old business values stay but SecondConditionEnabled was set to
            // false above.
            if (HasSecondCondition.Value && !businessAlarm.SecondCondition.IsReadOnly)
            {
                businessAlarm.SecondOperator.Value = ModelEnumsConverter.Convert(_operator);
                businessAlarm.SecondCondition.Value = CreateBusinessCondition(SecondCondition.Value, thicknessSource);
            }

            // Outputs are written on every call, before Enabled, so the alarm is never switched on
            // with stale output settings.
            _alarmOutputs.UpdateBusinessAlarm(businessAlarm, true);

            if (!businessAlarm.Enabled.IsReadOnly)
            {
                businessAlarm.Enabled.Value = IsEnabled.Value;
            }
        }

        /// <summary>
        /// A condition needs a gate or a thickness limit; with neither it throws ArgumentException.
        /// </summary>
        private BusinessCore.Alarm.AlarmCondition CreateBusinessCondition(IAlarmCondition condition, IThicknessSource thicknessSource)
        {
            if (condition.GateCondition == null)
            {
                if (!condition.ThicknessCondition.HasValue)
                {
                    throw new ArgumentException("Alarm condition must have a not null parameter", nameof(condition));
                }
            }

            LimitType limitType;
            if (condition.GateCondition != null)
            {
                // A gate condition on a signaled gate raises on amplitude below the alarm level
                // (Lower); otherwise it raises on amplitude above it (Higher).
                limitType = condition.GateCondition.IsSignaled ? LimitType.Lower : LimitType.Higher;
                return BusinessCore.Alarm.AlarmCondition.OfGateAmplitudeOnAlarmLevel(condition.GateCondition.GateId, limitType);
            }

            // Thickness conditions always use Measure1's gate and event. The limit is the minimum
            // thickness for Lower and the maximum otherwise, converted to a dimensionless value.
            uint gate = (uint)thicknessSource.Measure1.Gate;
            limitType = ModelEnumsConverter.Convert(condition.ThicknessCondition.Value);
            // The settings come from the first group whose current thickness source is this same
            // object; First throws if no group owns it.
            IThicknessSettings thicknessSettings = _internalGroups.First(g => g.ThicknessSource?.Value == thicknessSource).ThicknessSettings;
            double limitValue = limitType == LimitType.Lower
                ? thicknessSettings.ThicknessMinimum.Value
                    .Convert(thicknessSettings.ThicknessMinimum.Unit, UnitType.Dimensionless)
                : thicknessSettings.ThicknessMaximum.Value
                    .Convert(thicknessSettings.ThicknessMaximum.Unit, UnitType.Dimensionless);

            BusinessCore.GateEventType thicknessAtGateEvent = ModelEnumsConverter.Convert(thicknessSource.Measure1.Event);
            // With one measure the condition checks a gate position; with two it checks the
            // thickness between Measure1's and Measure2's gate events.
            if (thicknessSource.Measure2 == null)
            {
                return BusinessCore.Alarm.AlarmCondition.OfGatePosition(gate, limitValue, limitType, thicknessAtGateEvent);
            }

            uint gate2 = (uint)thicknessSource.Measure2.Gate;
            BusinessCore.GateEventType thicknessSource2GateEvent = ModelEnumsConverter.Convert(thicknessSource.Measure2.Event);

            return BusinessCore.Alarm.AlarmCondition.OfThickness(gate, thicknessAtGateEvent, gate2, thicknessSource2GateEvent, limitValue,
                limitType);
        }

        /// <summary>
        /// Detaches the Enabled handler around each write, so writing to the business alarm does
        /// not feed back through OnBusinessAlarmEnabledChanged.
        /// </summary>
        private void UpdateBusinessAlarmsProperty(Action<IBusinessAlarm, IGroup> updateBusinessAlarmProperty)
        {
            foreach (IGroup group in Groups.SelectedValues)
            {
                IInternalGroup internalGroup = _internalGroups.First(cg => cg == group);
                IBusinessAlarm businessAlarm = internalGroup.BusinessPhasedArrayConventionalGroup.Alarms.First(alarm => (long)alarm.ID == ID.ToInt());

                UnregisterBusinessAlarmEnabledEvent(businessAlarm);
                updateBusinessAlarmProperty(businessAlarm, group);
                RegisterBusinessAlarmEnabledEvent(businessAlarm);
            }
        }

        /// <summary>
        /// The digital output follows the enabled flag. After the business alarms are written, the
        /// configuration properties are locked or unlocked to match.
        /// </summary>
        private void UpdateIsEnabled(bool value)
        {
            _isEnabled = value;
            IsDigitalOutputEnabled.Value = value;
            UpdateBusinessAlarmsProperty((bAlarm, group) =>
            {
                bAlarm.Enabled.Value = _isEnabled;
            });
            UpdateAllPropertyReadOnly();
            
            _notifyModelSetupChanged();
        }

        /// <summary>
        /// The choice lists are recomputed before the business alarms are written, so the new first
        /// condition is removed from the second list. Groups without a thickness source are
        /// skipped.
        /// </summary>
        private void UpdateFirstCondition(IAlarmCondition value)
        {
            _firstCondition = value;
            UpdateFirstConditions();
            UpdateSecondConditions();
            UpdateBusinessAlarmsProperty((businessAlarm, group) =>
            {
                if (group.ThicknessSource.Value == null)
                {
                    return;
                }
                if (!businessAlarm.FirstCondition.IsReadOnly)
                {
                    businessAlarm.FirstCondition.Value = CreateBusinessCondition(_firstCondition, group.ThicknessSource.Value);
                }
            });
            _notifyModelSetupChanged();
        }

        /// <summary>
        /// The first list is rebuilt too, because it must now exclude the newly chosen second
        /// condition and its gate.
        /// </summary>
        private void UpdateSecondCondition(IAlarmCondition value)
        {
            _secondCondition = value;
            UpdateFirstConditions();
            UpdateSecondConditions();
            UpdateBusinessSecondConditions();
            _notifyModelSetupChanged();
        }

        /// <summary>
        /// Turning the second condition off or on also locks or unlocks the second condition and
        /// the operator.
        /// </summary>
        private void UpdateHasSecondCondition(bool value)
        {
            _hasSecondCondition = value;
            UpdateFirstConditions();
            UpdateSecondConditions();
            UpdateBusinessSecondConditions();
            _secondConditionProperty.IsReadOnly = !_hasSecondCondition;
            _operatorProperty.IsReadOnly = !_hasSecondCondition;
        }

        /// <summary>
        /// Each business alarm gets the same enabled flag and second condition, and is skipped when
        /// its second condition is read-only or the group has no thickness source.
        /// </summary>
        private void UpdateBusinessSecondConditions()
        {
            UpdateBusinessAlarmsProperty((businessAlarm, group) =>
            {
                if (group.ThicknessSource.Value == null)
                {
                    return;
                }
                if (!businessAlarm.SecondCondition.IsReadOnly)
                {
                    businessAlarm.SecondConditionEnabled.Value = _hasSecondCondition;
                    businessAlarm.SecondCondition.Value = CreateBusinessCondition(_secondCondition, group.ThicknessSource.Value);
                }
            });
        }

        private void UpdateOperator(BooleanOperator value)
        {
            _operator = value;
            UpdateBusinessAlarmsProperty((bAlarm, group) =>
            {
                bAlarm.SecondOperator.Value = ModelEnumsConverter.Convert(_operator);
            });
            _notifyModelSetupChanged();
        }

        /// <summary>
        /// An enabled alarm locks its whole configuration. The operator and second condition are
        /// also locked when no second condition is used. Outputs are locked when enabled or when
        /// AlarmOutputs reports the business alarm as read-only.
        /// </summary>
        private void UpdateAllPropertyReadOnly()
        {
            _groupsProperty.IsReadOnly = _isEnabled;
            _firstConditionProperty.IsReadOnly = _isEnabled;
            _hasSecondConditionProperty.IsReadOnly = _isEnabled;
            _operatorProperty.IsReadOnly = !_hasSecondCondition || _isEnabled;
            _secondConditionProperty.IsReadOnly = !_hasSecondCondition || _isEnabled;
            _alarmOutputs.UpdateAllPropertyReadOnly(_isEnabled || _alarmOutputs.IsBusinessAlarmReadOnly());
        }

        /// <summary>
        /// The field is set before the value is built, so the getter returns the setup value at
        /// once; later writes go through UpdateIsEnabled.
        /// </summary>
        private void InitializeEnable(bool isEnable,
            out ValueProperty<bool> isEnableProperty,
            out ObservableValue<bool> isEnableValue)
        {
            _isEnabled = isEnable;
            isEnableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().Reset()
                .SetValue(() => _isEnabled, UpdateIsEnabled).BuildResult();
            isEnableProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().Reset()
                .SetSourceValue(isEnableValue).BuildResult();
        }

        private MultiChoiceProperty<IGroup> InitializeGroupsProperty(IEnumerable<uint> selectedGroupIDs)
        {
            List<IGroup> selectedGroups = new List<IGroup>();
            AddSelectedGroupFromSetup(selectedGroupIDs, selectedGroups);
            // The third argument is the same flag that UpdateAllPropertyReadOnly later uses as the
            // groups' read-only state.
            return new MultiChoiceProperty<IGroup>(_internalGroups, selectedGroups, _isEnabled);
        }

        /// <summary>
        /// IDs that match no group, or that match a PHASEDARRAY_RF group, are dropped and switch
        /// the alarm off.
        /// </summary>
        private void AddSelectedGroupFromSetup(IEnumerable<uint> selectedGroupIDs, ICollection<IGroup> selectedGroups)
        {
            foreach (uint id in selectedGroupIDs)
            {
                IInternalGroup internalGroup =
                    _internalGroups.FirstOrDefault(cg => cg.ID == id && cg.GroupTechnology.Value != Technology.PHASEDARRAY_RF);
                //Handle incoherence group data
                if (internalGroup != null)
                {
                    selectedGroups.Add(internalGroup);
                }
                else
                {
                    _isEnabledValue.SetValue(false);
                }
            }
        }

        /// <summary>
        /// Exactly two entries mean a second condition, so one or three entries both give false.
        /// </summary>
        private bool GetHasSecondConditionFromSetup(IReadOnlyCollection<AlarmConditionSetup> setupConditions) =>
            setupConditions.Count == 2;

        /// <summary>
        /// An empty setup list, or an entry that matches nothing, falls back to the first alarm
        /// condition, so the list of conditions must not be empty.
        /// </summary>
        private IAlarmCondition GetFirstConditionFromSetup(IReadOnlyList<AlarmConditionSetup> setupConditions)
        {
            return setupConditions.Count > 0
                ? ConvertFromSetupCondition(setupConditions[0], _allAlarmConditions[0])
                : _allAlarmConditions[0];
        }

        /// <summary>
        /// The fallback is the second condition in the list when the first slot holds the first
        /// one, and the first one otherwise. If that fallback is read-only, the first entry of the
        /// second choice list is used, which can be null when that list is empty. This reads
        /// _firstCondition and _hasSecondCondition, so both must already be set.
        /// </summary>
        private IAlarmCondition GetSecondConditionFromSetup(IReadOnlyList<AlarmConditionSetup> setupConditions)
        {
            IAlarmCondition fallbackCondition =
                _firstCondition.Equals(_allAlarmConditions[0])
                    ? _allAlarmConditions[1]
                    : _allAlarmConditions[0];

            if (fallbackCondition.IsReadOnly.Value)
            {
                fallbackCondition = _secondAvailableConditions.FirstOrDefault(); // Select the first available condition among the second ones
            }

            return _hasSecondCondition && setupConditions.Count > 1
                ? ConvertFromSetupCondition(setupConditions[1], fallbackCondition)
                : fallbackCondition;
        }

        private void InitializeFirstConditionProperty(IAlarmCondition condition, out ChoiceProperty<IAlarmCondition> propertyFirstCondition, out ChoiceValue<IAlarmCondition> valueFirstCondition)
        {
            _firstCondition = condition;
            // The live first choice list is handed in as the choices, so later in-place edits to
            // it change what can be selected; writes go through UpdateFirstCondition.
            valueFirstCondition = new LimitedChoiceValue<IAlarmCondition>(new DelegatedValueAccessor<IAlarmCondition>(() => _firstCondition, UpdateFirstCondition), _firstAvailableConditions, new LocalValueAccessor<bool>(), UnitType.None, new DebugInformation(0), false);
            propertyFirstCondition = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<IAlarmCondition>()
                .Reset()
                .SetSourceValue(valueFirstCondition)
                .SetReadOnly(_isEnabled)
                .BuildResult();
        }

        private void InitializeSecondConditionProperty(IAlarmCondition condition, out ChoiceProperty<IAlarmCondition> propertySecondCondition, out ChoiceValue<IAlarmCondition> valueSecondCondition)
        {
            _secondCondition = condition;
            // Backed by the second choice list. It starts read-only when there is no second
            // condition or the alarm is enabled.
            valueSecondCondition = new LimitedChoiceValue<IAlarmCondition>(new DelegatedValueAccessor<IAlarmCondition>(() => _secondCondition, UpdateSecondCondition), _secondAvailableConditions, new LocalValueAccessor<bool>(), UnitType.None, new DebugInformation(1), false);
            propertySecondCondition = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<IAlarmCondition>()
                .Reset()
                .SetReadOnly(!_hasSecondCondition || _isEnabled)
                .SetSourceValue(valueSecondCondition)
                .BuildResult();
        }

        private void InitializeHasSecondConditionProperty(bool hasSecondCondition, out ValueProperty<bool> propertyHasSecondCondition, out ObservableValue<bool> valueHasSecondCondition)
        {
            _hasSecondCondition = hasSecondCondition;
            // Writes go through UpdateHasSecondCondition, which reshapes both choice lists and
            // relocks dependent properties.
            valueHasSecondCondition = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().Reset()
                .SetValue(() => _hasSecondCondition, UpdateHasSecondCondition).BuildResult();
            propertyHasSecondCondition = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().Reset()
                .SetSourceValue(valueHasSecondCondition)
                .SetReadOnly(_isEnabled)
                .BuildResult();
        }

        private void InitializeOperatorProperty(BooleanOperator booleanOperator, out ChoiceProperty<BooleanOperator> operatorProperty, out ChoiceValue<BooleanOperator> operatorValue)
        {
            _operator = booleanOperator;
            // Every BooleanOperator value is offered; writes go through UpdateOperator.
            operatorValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<BooleanOperator>().Reset()
                .SetAvailableItemsLocal(Enum.GetValues(typeof(BooleanOperator)).Cast<BooleanOperator>())
                .SetValue(() => _operator, UpdateOperator).BuildResult();
            operatorProperty = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<BooleanOperator>().Reset()
                .SetReadOnly(!_hasSecondCondition || _isEnabled)
                .SetSourceValue(operatorValue)
                .BuildResult();
        }

        public AlarmIdentifier ID { get; }

        public IValueProperty<bool> IsEnabled => _isEnabledProperty;
        /// <summary>
        /// Maps each registered group to its gate observer; the keys are exactly the groups that
        /// currently have handlers attached.
        /// </summary>
        private readonly IDictionary<IInternalGroup, GroupGateCollectionObserver> _registeredGroups;

        public IMultiChoiceProperty<IGroup> Groups => _groupsProperty;

        public IChoiceProperty<IAlarmCondition> FirstCondition => _firstConditionProperty;

        public IValueProperty<bool> HasSecondCondition => _hasSecondConditionProperty;

        public IChoiceProperty<BooleanOperator> Operator => _operatorProperty;

        public IChoiceProperty<IAlarmCondition> SecondCondition => _secondConditionProperty;

        /// <summary>
        /// The output properties are owned by AlarmOutputs and exposed unchanged.
        /// </summary>
        public IValueProperty<bool> IsBuzzerEnabled => _alarmOutputs.IsBuzzerEnabled;

        public IValueProperty<bool> IsDigitalOutputEnabled => _alarmOutputs.IsDigitalOutputEnabled;

        public INumericProperty<int> CountToRaise => _alarmOutputs.CountToRaise;

        public INumericProperty<double> Delay => _alarmOutputs.Delay;

        public INumericProperty<double> HoldTime => _alarmOutputs.HoldTime;

        private readonly AlarmOutputs _alarmOutputs;

        private bool _isEnabled;
        private readonly ObservableValue<bool> _isEnabledValue;
        private readonly ValueProperty<bool> _isEnabledProperty;

        private readonly MultiChoiceProperty<IGroup> _groupsProperty;

        private IAlarmCondition _firstCondition;
        private readonly ChoiceProperty<IAlarmCondition> _firstConditionProperty;
        private readonly ChoiceValue<IAlarmCondition> _firstConditionValue;

        private IAlarmCondition _secondCondition;
        private readonly ChoiceProperty<IAlarmCondition> _secondConditionProperty;
        private readonly ChoiceValue<IAlarmCondition> _secondConditionValue;

        private bool _hasSecondCondition;
        private readonly ValueProperty<bool> _hasSecondConditionProperty;
        private readonly ObservableValue<bool> _hasSecondConditionValue;

        private BooleanOperator _operator;
        private readonly ChoiceProperty<BooleanOperator> _operatorProperty;
        private readonly ChoiceValue<BooleanOperator> _operatorValue;
        private readonly IObservableReadOnlyList<IInternalGroup> _internalGroups;

        /// <summary>
        /// Keeps each group's thickness-source delegate so the same instance can be removed; only
        /// groups whose thickness source was non-null at registration appear here.
        /// </summary>
        private readonly Dictionary<IInternalGroup, PropertyChangedEventHandler> _thicknessSourceEventHandlers;
        /// <summary>
        /// Order matters: the first two entries serve as default conditions when setup data is
        /// missing or does not match.
        /// </summary>
        private readonly IReadOnlyList<IAlarmCondition> _allAlarmConditions;
        /// <summary>
        /// Choice list for the first slot, edited in place by UpdateListAvailableConditions because
        /// the first condition's value holds this object.
        /// </summary>
        private readonly LocalObservableList<IAlarmCondition> _firstAvailableConditions;
        private readonly LocalObservableList<IAlarmCondition> _secondAvailableConditions;
        private readonly Action _notifyModelSetupChanged;
    }
}
