/*
 * Keeps the application-level list of ultrasound groups in step with the business layer's list of
 * context groups, wrapping each business group in a model Group with its setup, probe assembly and
 * formation settings. Groups get created in three ways: from saved setups at construction, from
 * defaults when reattached or when the business list grows, and on request from connector events
 * (add, clone one group, clone all groups of a probe assembly). Changes this class makes itself to
 * the business list run with a flag raised, so the business collection handler does not wrap the
 * same group a second time. The selection, formation and gate notifiers, the state machine and the
 * C-scan accessor are shared with every group, and later additions pick them up from fields.
 * Availability rules limit coupling-check formations to one group per pulser or probe assembly,
 * and these rules drive both the "can add" and "can clone" answers given back to the connectors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.FocalLaws;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.BusinessCore.PhasedArray;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Probe;
using Minoza.Model.Reading;
using Minoza.Model.Setup;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Validation;
using ICalibrationService = Minoza.BusinessCore.Calibration.ICalibrationService;
using TransceiverMode = Minoza.Model.UltrasoundTechnology.TransceiverMode;
using IPhasedArrayTechnology = Minoza.BusinessCore.PhasedArray.IPhasedArrayTechnology;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Wraps the business context groups as model groups and exposes them as both a public and an
    /// internal observable read-only list; only the name of the selected group's setup travels
    /// outward through CurrentSelection.
    /// </summary>
    internal sealed class Groups : IInternalGroups, IObservableReadOnlyList<IInternalGroup>
    {
        /// <summary>
        /// Formats for generated group names; the index that fills {0} comes from
        /// GetNextGroupAutoName, which starts at 1 and takes the first name not already used by
        /// groups of the same technology pair.
        /// </summary>
        internal const string PhasedArrayGroupAutoName = "GR-{0}";
        internal const string TotalFocusingMethodGroupAutoName = "GR-{0}";
        internal const string UtOnPaGroupAutoName = "GR-{0}";
        internal const string UtOnUtGroupAutoName = "GR-{0}";

        /// <summary>
        /// The business list is the source of truth; its count and order drive InitializeGroupList,
        /// and its CollectionChanged events are turned into model adds and removes.
        /// </summary>
        private readonly IContextGroupList _businessGroups;
        private readonly IInternalConventionalTechnology _conventionalTechnology;
        private readonly IInternalPhasedArrayTechnology _phasedArrayTechnology;
        private readonly IFullMatrixCaptureTechnology _fullMatrixCaptureTechnology;
        private readonly IObservableValue<ISpecimen> _specimen;
        /// <summary>
        /// Read-only flag computed lazily from the business group count; it is not recomputed by
        /// itself, so OnGroupQuantityChanged must raise its change notice after every add or
        /// remove.
        /// </summary>
        private readonly ObservableValue<bool> _haveMoreThanOneGroup;
        private readonly IPlaybackCommandManager _playbackCommandManager;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        /// <summary>
        /// Model groups, one per business group; the index, enumeration and lookup members all read
        /// from it.
        /// </summary>
        private readonly GroupCollection _groupCollection;
        private readonly GroupSelectorProperty _groupSelector;
        private readonly Action _notifyModelSetupChanged;
        /// <summary>
        /// Raised from AddGroup when a new group's formation turns out to be TOFD.
        /// </summary>
        private readonly Action _notifyTofdGroupAdded;
        private readonly CurrentFormationNotifier _formationNotifier;
        private readonly CurrentGateNotifier _gateNotifier;
        private readonly IInternalInspection _inspection;
        private readonly IZoomAvailabilityRules _zoomAvailabilityRules;
        /// <summary>
        /// Set only inside GetIgnoreGroupCollectionEventsWrapper scopes, while this class itself
        /// creates or removes business groups; OnGroupsCollectionChanged returns early while it is
        /// true.
        /// </summary>
        private bool _ignoreGroupCollectionEvents;
        /// <summary>
        /// Passed to each new group and used to derive the default reference amplitude;
        /// OnPercentageModeChanged keeps it current.
        /// </summary>
        private double _percentageMode;
        /// <summary>
        /// Null until SetStateMachine is called; groups built before then receive null and are
        /// updated when SetStateMachine runs.
        /// </summary>
        private IInternalStateMachine _stateMachine;
        private readonly ICollection<ReadingType> _availableReadings;
        private ICalibrationService _businessCalibrationService;

        public IInternalFormationNotifier InternalFormationNotifier => this._formationNotifier;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IChoiceProperty<IGroup> CurrentSelection => _groupSelector;

        /// <summary>
        /// Underlying selector; CurrentSelection wraps it, and GetCurrentGroup reads its value's
        /// ID.
        /// </summary>
        internal GroupSelector GroupSelector { get; }

        public int Count
            => _groupCollection.Count;

        public ICurrentFormationNotifier CurrentFormationNotifier
            => this._formationNotifier;

        public ICurrentGateNotifier CurrentGateNotifier
            => this._gateNotifier;

        /// <summary>
        /// All three indexers read the same collection, so one index gives the same group whichever
        /// interface is used.
        /// </summary>
        IInternalGroup IReadOnlyList<IInternalGroup>.this[int index]
            => _groupCollection[index];

        IGroup IReadOnlyList<IGroup>.this[int index]
            => this._groupCollection[index];

        public Group this[int index]
            => _groupCollection[index];

        /// <summary>
        /// Handed to each group when it is built; SetCScanDataAccessor also pushes a new value into
        /// existing groups.
        /// </summary>
        public ICScanDataAccessor CScanDataAccessor { get; set; }

        /// <summary>
        /// Builds the model groups from a saved setup whose group list must match the business list
        /// one to one by ID, then selects the saved current group. Wiring order matters: groups
        /// exist before selection, the notifiers are built after selection, and the model
        /// collection is forwarded only after the initial groups are in place, so those first adds
        /// raise no CollectionChanged.
        /// </summary>
        internal Groups(
            double percentageMode,
            IContextGroupList businessGroups,
            GroupsSetup groupsSetup,
            GroupCollection groupCollection,
            GroupSelector groupSelector,
            IInternalConventionalTechnology conventionalTechnology,
            IInternalPhasedArrayTechnology phasedArrayTechnology,
            IFullMatrixCaptureTechnology fullMatrixCaptureTechnology,
            IObservableValue<ISpecimen> specimen,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            ICalibrationService businessCalibrationService,
            IPlaybackCommandManager playbackCommandManager,
            Action notifyModelSetupChanged,
            Action notifyTofdGroupAdded,
            IZoomAvailabilityRules zoomAvailabilityRules,
            IInternalInspection inspection,
            ICollection<ReadingType> availableReadings)
        {
            businessGroups.ThrowIfNull("businessGroups");
            // An empty business list is refused, because a current group must always be
            // selectable.
            if (businessGroups.Count == 0)
            {
                throw new ArgumentException("Model can't handle 0 group.");
            }

            groupsSetup.ThrowIfNull("groupsSetup");
            // Only the counts are checked here; a matching ID for each business group is enforced
            // later by InitializeGroupList, which throws when a setup is missing.
            if (groupsSetup.GroupSetupList.Count != businessGroups.Count)
            {
                throw new ArgumentException("Group quantity mismatch between model setup and business");
            }

            groupCollection.ThrowIfNull("groupCollection");
            groupSelector.ThrowIfNull("groupSelector");
            conventionalTechnology.ThrowIfNull("conventionalTechnology");
            phasedArrayTechnology.ThrowIfNull("phasedArrayTechnology");
            specimen.ThrowIfNull("specimen");
            playbackCommandManager.ThrowIfNull("playbackCommandManager");
            notifyModelSetupChanged.ThrowIfNull("notifyModelSetupChanged");
            notifyTofdGroupAdded.ThrowIfNull("notifyTofdGroupAdded");
            zoomAvailabilityRules.ThrowIfNull("zoomAvailabilityRules");
            inspection.ThrowIfNull("inspection");
            if(availableReadings == null)
            {
                throw new ArgumentNullException("availableReadings");
            }
            
            _notifyModelSetupChanged = notifyModelSetupChanged;

            _notifyTofdGroupAdded = notifyTofdGroupAdded;

            _zoomAvailabilityRules = zoomAvailabilityRules;

            _businessGroups = businessGroups;

            _businessCalibrationService = businessCalibrationService;

            _groupCollection = groupCollection;

            _conventionalTechnology = conventionalTechnology;

            _phasedArrayTechnology = phasedArrayTechnology;

            _fullMatrixCaptureTechnology = fullMatrixCaptureTechnology;

            _specimen = specimen;

            _percentageMode = percentageMode;

            _businessPipelineConfigurator = businessPipelineConfigurator;

            _playbackCommandManager = playbackCommandManager;
            
            GroupSelector = groupSelector;
            _inspection = inspection;
            _availableReadings = availableReadings;

            _groupSelector = new GroupSelectorProperty(groupSelector);
            // Evaluated from the business list each time the value is read, so a formation setting
            // sees the current count after a notify.
            _haveMoreThanOneGroup = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
                                                .SetValue(() => _businessGroups.Count > 1)
                                                .SetReadOnly()
                                                .BuildResult();

            // useDefaultGroupSetup is false, so every business group must have a saved setup with
            // its ID.
            InitializeGroupList(groupsSetup.GroupSetupList, useDefaultGroupSetup:false);

            groupSelector.AutoAdjustOnCollectionChange = true;
            // Throws InvalidOperationException if the saved current ID matches none of the groups
            // just built.
            SelectGroup(groupsSetup.CurrentGroupID);

            _formationNotifier = new CurrentFormationNotifier(GroupSelector);
            _gateNotifier = new CurrentGateNotifier(CurrentFormationNotifier);

            _businessGroups.CollectionChanged += OnGroupsCollectionChanged;

            RegisterToModelEvents();
            // Pushes the initial group count and dual-linear availability out to the connectors
            // and technology.
            OnGroupQuantityChanged();
            OnAvailableFormationChanged();
            _groupCollection.CollectionChanged += OnModelGroupCollectionChanged;
        }

        /// <summary>
        /// Disposes the selector property, the computed flag, both notifiers and every model group;
        /// groups are not removed from the collection.
        /// </summary>
        public void Dispose()
        {
            _groupSelector?.Dispose();
            _haveMoreThanOneGroup?.Dispose();

            _formationNotifier.Dispose();

            _gateNotifier.Dispose();

            foreach (Group group in _groupCollection)
            {
                group?.Dispose();
            }
        }

        /// <summary>
        /// Lookups delegate to the collection; false with a null-or-default group when nothing
        /// matches.
        /// </summary>
        public bool TryGetByName(string name, out IGroup group)
        {
            return _groupCollection.TryGetByName(name, out group);
        }

        public bool TryGetById(uint id, out IGroup group)
        {
            return _groupCollection.TryGetById(id, out group);
        }

        public IEnumerable<IGroup> FindAll(Technology connectorTechno, Technology groupTechno)
        {
            return _groupCollection.FindAll(connectorTechno, groupTechno);
        }

        public IEnumerable<IGroup> FindAll(Technology groupTechno)
        {
            return _groupCollection.FindAll(groupTechno);
        }

        public IEnumerator<IGroup> GetEnumerator()
        {
            return _groupCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _groupCollection.GetEnumerator();
        }

        IEnumerator<IInternalGroup> IEnumerable<IInternalGroup>.GetEnumerator()
        {
            return _groupCollection.GetEnumerator();
        }

        /// <summary>
        /// Returns this same object, seen through its internal-group list interface.
        /// </summary>
        public IObservableReadOnlyList<IInternalGroup> GetAsInternalGroupCollection()
        {
            return this;
        }

        /// <summary>
        /// Rebuilds model groups for every business group with an empty setup list, so each one
        /// gets a default (or TOFD default) setup and a fresh generated name.
        /// </summary>
        internal void AttachToBusiness()
        {
            _businessGroups.CollectionChanged += OnGroupsCollectionChanged;
            InitializeGroupList(new List<GroupSetup>(), useDefaultGroupSetup: true);
            OnGroupQuantityChanged();
            OnAvailableFormationChanged();
        }

        /// <summary>
        /// Stops following the business list, then empties the model collection before disposing
        /// the groups, so collection observers see the removals while the group objects are still
        /// usable.
        /// </summary>
        internal void DetachFromBusiness()
        {
            _businessGroups.CollectionChanged -= OnGroupsCollectionChanged;

            // Copy made because the collection is cleared before the groups are disposed.
            List<Group> groups = new List<Group>(_groupCollection);
            _groupCollection.Clear();

            foreach (Group group in groups)
            {
                group.Dispose();
            }
        }

        /// <summary>
        /// Runs after any add or remove so the connectors re-evaluate whether a probe assembly can
        /// be added and the more-than-one-group flag is re-read.
        /// </summary>
        private void OnGroupQuantityChanged()
        {
            NotifyCanAddProbeAssemblyChanged();
            _haveMoreThanOneGroup.NotifyValuePropertyChanged();
        }

        private void NotifyCanAddProbeAssemblyChanged()
        {
            _phasedArrayTechnology.InternalMultiElementConnector.NotifyCanAddProbeAssemblyChanged();
            _phasedArrayTechnology.InternalSingleElementConnector.NotifyCanAddProbeAssemblyChanged();
            _conventionalTechnology.InternalConnector.NotifyCanAddProbeAssemblyChanged();
        }

        /// <summary>
        /// Hooks every connector's group requests to this class. Phased-array multi-element,
        /// phased-array single-element and conventional connectors share the add, clone and
        /// probe-assembly clone handlers; only the multi-element connector asks about cloning onto
        /// a specific probe, and the two single-element connectors share the conventional
        /// default-group check.
        /// </summary>
        private void RegisterToModelEvents()
        {
            _phasedArrayTechnology.AdapterChanged += OnPhasedArrayTechnologyAdapterChanged;

            
            _phasedArrayTechnology.InternalMultiElementConnector.AddNewGroup += OnMultiElementConnectorAddGroup;
            _phasedArrayTechnology.InternalMultiElementConnector.CanAddOneDefaultGroup += OnCanAddOneDefaultPhasedArrayGroup;
            _phasedArrayTechnology.InternalMultiElementConnector.AddGroup += OnAddGroup;
            _phasedArrayTechnology.InternalMultiElementConnector.CanCloneGroup += OnCanCloneGroup;
            _phasedArrayTechnology.InternalMultiElementConnector.CanCloneGroupOnProbe += OnCanCloneGroupOnProbe;
            _phasedArrayTechnology.InternalMultiElementConnector.CanCloneProbeAssemblyEvent += OnCanCloneProbeAssembly;
            _phasedArrayTechnology.InternalMultiElementConnector.CloneProbeAssemblyGroups += OnCloneProbeAssemblyGroups;
            

            _phasedArrayTechnology.InternalSingleElementConnector.AddNewGroup += OnSingleElementConnectorUtPaAddGroup;
            _phasedArrayTechnology.InternalSingleElementConnector.CanAddOneDefaultGroup += OnCanAddOneDefaultConventionalGroup;
            _phasedArrayTechnology.InternalSingleElementConnector.AddGroup += OnAddGroup;
            _phasedArrayTechnology.InternalSingleElementConnector.CanCloneGroup += OnCanCloneGroup;
            _phasedArrayTechnology.InternalSingleElementConnector.CanCloneProbeAssemblyEvent += OnCanCloneProbeAssembly;
            _phasedArrayTechnology.InternalSingleElementConnector.CloneProbeAssemblyGroups += OnCloneProbeAssemblyGroups;
            
    
            _conventionalTechnology.InternalConnector.AddNewGroup += OnSingleElementConnectorUtUtAddGroup;
            _conventionalTechnology.InternalConnector.CanAddOneDefaultGroup += OnCanAddOneDefaultConventionalGroup;
            _conventionalTechnology.InternalConnector.AddGroup += OnAddGroup;
            _conventionalTechnology.InternalConnector.CanCloneGroup += OnCanCloneGroup;
            _conventionalTechnology.InternalConnector.CanCloneProbeAssemblyEvent += OnCanCloneProbeAssembly;
            _conventionalTechnology.InternalConnector.CloneProbeAssemblyGroups += OnCloneProbeAssemblyGroups;
        }

        /// <summary>
        /// Clone request from a connector: finds the source group by ID (KeyNotFoundException if
        /// absent) and copies it onto the given connector and probe assembly.
        /// </summary>
        private IGroup OnAddGroup(IGroup sourceGroup, ConnectorIdentifier connectorIdentifier, IInternalProbeAssembly probeAssembly)
        {
            Group group = InternalGetGroup(sourceGroup.ID);
            return Add(group, probeAssembly, connectorIdentifier);
        }

        /// <summary>
        /// Same lookup as GetGroupOrDefault, but a missing ID becomes a KeyNotFoundException
        /// instead of null.
        /// </summary>
        private Group InternalGetGroup(uint groupId)
        {
            Group group = GetGroupOrDefault(groupId);
            if (group == null)
            {
                throw new KeyNotFoundException("This group does not exists.");
            }
            return group;
        }

        /// <summary>
        /// Linear scan by ID; returns the first match or null.
        /// </summary>
        private Group GetGroupOrDefault(uint groupId)
        {
            Group result = null;
            foreach (Group iGroup in _groupCollection)
            {
                if (iGroup.ID == groupId)
                {
                    result = iGroup;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Stores the new mode for later groups and the default reference amplitude, then forwards
        /// it to every existing group.
        /// </summary>
        public void OnPercentageModeChanged(double value, bool needToUpdate)
        {
            _percentageMode = value;

            foreach (Group group in _groupCollection)
            {
                group.OnPercentageModeChanged(value, needToUpdate);
            }
        }

        /// <summary>
        /// Re-resolves each group's probe assembly from its business group's connector without
        /// creating any; a group keeps its current assembly when the lookup gives null.
        /// </summary>
        public void UpdateAllGroupsProbe()
        {
            foreach (Group group in _groupCollection)
            {
                if (group != null)
                {
                    IInternalProbeAssembly probeAssembly = this.GetModelProbeAssemblyForGroup(group.BusinessGroup, false);
                    if (probeAssembly != null)
                    {
                        group.SetProbeAssembly(probeAssembly);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the connector by technology pair: phased-array and FMC/TFM groups use the
        /// multi-element connector; conventional groups use the phased-array single-element
        /// connector or the conventional connector, depending on connector technology. Only the
        /// conventional-on-conventional case can create an assembly when addProbeIfNone is true.
        /// Any other technology throws NotSupportedException.
        /// </summary>
        private IInternalProbeAssembly GetModelProbeAssemblyForGroup(IContextGroup group, bool addProbeIfNone)
        {
            IInternalProbeAssembly probeAssembly;
            switch (group.GroupTechnology)
            {
                case Minoza.BusinessCore.Technology.PhasedArray:
                case Minoza.BusinessCore.Technology.FMCTFM:
                    probeAssembly = _phasedArrayTechnology.InternalMultiElementConnector.GetProbeAssemblyFromConnectorIndex(group.ConnectorIdentifier);
                    break;

                case Minoza.BusinessCore.Technology.Conventional:
                    switch (group.ConnectorTechnology)
                    {
                        case Minoza.BusinessCore.Technology.PhasedArray:
                            probeAssembly = _phasedArrayTechnology.InternalSingleElementConnector.GetProbeAssemblyFromConnectorIndex(group.ConnectorIdentifier);
                            break;

                        case Minoza.BusinessCore.Technology.Conventional:
                            probeAssembly = _conventionalTechnology.InternalConnector.GetProbeAssemblyFromConnectorIndex(group.ConnectorIdentifier);
                            if (probeAssembly == null && addProbeIfNone)
                            {
                                probeAssembly = _conventionalTechnology.InternalConnector.AddProbeAssemblyFromBusinessConnector(group.ConnectorIdentifier);
                            }
                            break;

                        default:
                            throw new NotSupportedException("Invalid connector technology: " + group.ConnectorTechnology);
                    }
                    break;

                default:
                    throw new NotSupportedException("Invalid group technology: " + group.GroupTechnology);
            }
            return probeAssembly;
        }

        /// <summary>
        /// Walks the business list in order and builds one model group per entry, taking the setup
        /// whose ID matches. When none matches, it either builds a default (TOFD groups on a
        /// phased-array conventional business group get the TOFD default) or throws
        /// InvalidOperationException. If two setups share an ID, the first wins.
        /// </summary>
        private void InitializeGroupList(List<GroupSetup> groupsSetup, bool useDefaultGroupSetup)
        {
            for(int i = 0; i < _businessGroups.Count; i++)
            {
                var businessGroup = _businessGroups[i];
                GroupSetup groupSetup = groupsSetup.FirstOrDefault(groupSetup => groupSetup.ID == businessGroup.ID);

                if (groupSetup == null)
                {
                    if (useDefaultGroupSetup)
                    {
                        if (businessGroup is IPhasedArrayConventionalContextGroup phasedArrayConventionalGroup && phasedArrayConventionalGroup.InspectionTechnique.Value == SingleElement.InspectionTechnique.Tofd)
                        {
                            groupSetup = GetDefaultTofdGroupSetup(businessGroup.ID, businessGroup.GroupTechnology.Convert(), businessGroup.ConnectorTechnology.Convert());
                        }
                        else
                        {
                            groupSetup = GetDefaultGroupSetup(businessGroup.ID, businessGroup.GroupTechnology.Convert(), businessGroup.ConnectorTechnology.Convert());
                        }
                    }
                    else
                    {
                        throw new System.InvalidOperationException(string.Format("Unable to find model group setup for group {0}", businessGroup.ID));
                    }
                }
               
                string autoName = groupSetup.AutoName;

                // No probe is created here; a group can start with a null assembly if its
                // connector has none.
                IInternalProbeAssembly probeAssembly = GetModelProbeAssemblyForGroup(businessGroup, false);
                AddGroup(businessGroup, groupSetup, probeAssembly, autoName);
            }
        }

        /// <summary>
        /// Re-raises the selection change even when the selected group is unchanged.
        /// </summary>
        public void ForceCurrentGroupChange()
        {
            _groupSelector.ForceRaiseChanged();
        }

        /// <summary>
        /// Each setup is applied to the model group with the same ID, so every ID in the setup must
        /// already exist here; the saved current group is then selected and must also exist.
        /// </summary>
        public void ApplySetup(GroupsSetup groupSetups)
        {
            foreach(GroupSetup groupSetup in groupSetups.GroupSetupList)
            {
                _groupCollection.FirstOrDefault(group => group.ID == groupSetup.ID)
                                .ApplySetup(groupSetup);
            }
            SelectGroup(groupSetups.CurrentGroupID);
        }

        /// <summary>
        /// Captures every group's setup in collection order plus the selected group's ID; a
        /// selection is required.
        /// </summary>
        public GroupsSetup ExtractSetup()
        {
            var groupSetupList = new List<GroupSetup>();
            foreach (Group group in _groupCollection)
            {
                var groupSetup = Group.ExtractSetup(group);
                groupSetupList.Add(groupSetup);
            }
            return new GroupsSetup
            {
                GroupSetupList = groupSetupList,
                CurrentGroupID = CurrentSelection.Value.ID
            };
        }

        /// <summary>
        /// Extracts a fresh setup and relies on GroupsSetup.Equals for the comparison.
        /// </summary>
        public bool CompareSetup(GroupsSetup setupToCompare)
        {
            var currentExtract = this.ExtractSetup();
            return currentExtract.Equals(setupToCompare);
        }

        /// <summary>
        /// Searches the selector's available values rather than the collection, and throws
        /// InvalidOperationException when the ID is not offered.
        /// </summary>
        private void SelectGroup(uint groupId)
        {
            var foundGroup = CurrentSelection.AvailableValues.FirstOrDefault(g => g.ID == groupId);
            if (foundGroup == null)
            {
                throw new System.InvalidOperationException($"Group not found {groupId}");
            }
            CurrentSelection.Value = foundGroup;
        }

        /// <summary>
        /// Handles a removal that came from the business list. It matches the model group by
        /// reference to its business group, detaches the handlers AddGroup attached, then removes
        /// and disposes it; null or unknown items are ignored.
        /// </summary>
        private void RemoveModelGroupWrappingBusinessGroup(IContextGroup businessGroup)
        {
            if (businessGroup == null)
            {
                return;
            }

            Group group = _groupCollection.FirstOrDefault(g => g.BusinessGroup == businessGroup);

            if (group == null)
            {
                return;
            }

            group.FormationSettings.Type.PropertyChanged -= OnGroupFormationTypePropertyChanged;
            // Mirrors AddGroup, which subscribes to these two properties only for conventional
            // groups.
            if (IsModelGroupTechnologyConventional(group))
            {
                group.FormationSettings.Conventional.Value.InspectionTechnique.PropertyChanged -= OnInspectionTechniqueChanged;
                group.FormationSettings.Conventional.Value.TransceiverMode.PropertyChanged -= OnTransceiverModeChanged;
            }
            _groupCollection.Remove(group);
            group.Dispose();
        }

        /// <summary>
        /// Removes a group that was requested from the model side. The business group is removed
        /// first, under the ignore flag, so OnGroupsCollectionChanged does not also handle that
        /// removal; then every model entry matching the group is removed and disposed. An unknown
        /// group is a no-op.
        /// </summary>
        public void Remove(IGroup group)
        {
            int groupIndex = _groupCollection.GetGroupIndex(group);

            if (groupIndex == -1)
            {
                return;
            }

            using (this.GetIgnoreGroupCollectionEventsWrapper())
            {
                // The business group may already be gone, so removal is attempted only if the ID
                // is still found.
                if (_businessGroups.TryGetContextGroup<IContextGroup>(group.ID, out _))
                {
                    _businessGroups.RemoveGroup(group.ID);
                }
            }
            
            do
            {
                Group removedGroup = this._groupCollection[groupIndex];
                this._groupCollection.RemoveAt(groupIndex);
                removedGroup.Dispose();
                groupIndex = _groupCollection.GetGroupIndex(group);
            } while (groupIndex != -1); //we delete every occurent as event is stop

            OnGroupQuantityChanged();
        }

        /// <summary>
        /// Iterates a snapshot because Remove changes the collection; groups are matched by
        /// reference to their source probe assembly.
        /// </summary>
        public void RemoveAllGroupsUsingProbeAssembly(IProbeAssembly probeAssembly)
        {
            foreach (Group group in _groupCollection.ToList())
            {
                if (group.SourceProbeAssembly.Value == probeAssembly)
                {
                    Remove(group);
                }
            }
        }

        /// <summary>
        /// Creates a new group on a connector. Under the ignore flag it takes the next free ID,
        /// creates the business group, seeds a phased-array conventional business group with the
        /// default reference amplitude, picks a TOFD or standard default setup, computes the
        /// default beam formation and then wraps the business group in a model group.
        /// </summary>
        public IGroup Add(ConnectorIdentifier connectorIdentifier, IInternalProbeAssembly probeAssembly, Technology groupTechnology, Technology connectorTechnology)
        {
            using (this.GetIgnoreGroupCollectionEventsWrapper())
            {
                uint id = _groupCollection.GetNextGroupId();
                IContextGroup businessGroup = _businessGroups.CreateContextGroup(id, connectorIdentifier, groupTechnology.Convert());
                if (businessGroup is IPhasedArrayConventionalContextGroup phaseArrayConventionalBusinessGroup)
                {
                    phaseArrayConventionalBusinessGroup.ReferenceAmplitude.Value = GetDefaultReferenceAmplitude();
                }

                GroupSetup groupSetup;

                if (businessGroup is IPhasedArrayConventionalContextGroup phasedArrayConventionalGroup &&
                     phasedArrayConventionalGroup.InspectionTechnique.Value == SingleElement.InspectionTechnique.Tofd)
                {
                    groupSetup = GetDefaultTofdGroupSetup(id, groupTechnology, connectorTechnology);
                }
                else
                {
                    groupSetup = GetDefaultGroupSetup(id, groupTechnology, connectorTechnology);
                }
                // Beams are calculated before the model group is built, so the new group starts
                // from a configured formation.
                ConfigureDefaultFormationForGroup(businessGroup, probeAssembly);
                IGroup group = AddGroup(businessGroup, groupSetup, probeAssembly, groupSetup.AutoName);
                OnGroupQuantityChanged();
                return group;
            }
        }

        /// <summary>
        /// Counts distinct connector identifiers among the business groups; for example, groups on
        /// connectors 1, 1 and 2 give 2. This is handed to each FormationSettings as a delegate.
        /// </summary>
        public UInt32 GetConnectorsInUseQuantity()
        {
            return (UInt32)_businessGroups.GroupBy(g => g.ConnectorIdentifier)
                                          .Count();
        }

        /// <summary>
        /// Reads the contexts of the selected group's formation settings; a selection is required.
        /// </summary>
        public IContextCollection GetCurrentContextsOrNull()
        {
            return CurrentSelection.Value.FormationSettings.Contexts.Value;
        }

        /// <summary>
        /// Clones a source group: the new business group is created from the source's business
        /// group on the target connector, and the model setup is copied with a new ID and generated
        /// name while the user name is kept.
        /// </summary>
        internal IGroup Add(IInternalGroup sourceGroup, IInternalProbeAssembly probeAssembly, ConnectorIdentifier connectorIdentifier)
        {
            using (this.GetIgnoreGroupCollectionEventsWrapper())
            {
                uint newGroupId = _groupCollection.GetNextGroupId();
                IContextGroup newBusinessGroup = _businessGroups.CreateContextGroup(newGroupId, connectorIdentifier, sourceGroup.BusinessGroup);
                GroupSetup copiedGroupSetup = GetCopiedGroupSetup(sourceGroup, newGroupId, newBusinessGroup.GroupTechnology.Convert(), newBusinessGroup.ConnectorTechnology.Convert());
                return AddGroup(newBusinessGroup, copiedGroupSetup, probeAssembly, copiedGroupSetup.AutoName);
            }
        }

        /// <summary>
        /// Replaces the business group behind a model group when its technology must change. The
        /// old business group is removed and a new one is created with the same ID and connector,
        /// all under the ignore flag, and the existing model Group is re-pointed at it. Same
        /// technology is a no-op.
        /// </summary>
        private void ChangeBusinessGroup(IGroup group, Technology newGroupTechnology)
        {
            if(group.GroupTechnology.Value == newGroupTechnology)
            {
                return;
            }

            using (this.GetIgnoreGroupCollectionEventsWrapper())
            {
                if (!(group is Group internalGroup))
                {
                    throw new ArgumentException("Group is expected here");
                }

                uint groupId = internalGroup.BusinessGroup.ID;
                ConnectorIdentifier connectorIdentifier = internalGroup.BusinessGroup.ConnectorIdentifier;
                this._businessGroups.RemoveGroup(groupId);
                var businessGroup = this._businessGroups.CreateContextGroup(groupId, connectorIdentifier, newGroupTechnology.Convert());
                // The model Group object itself is kept, so its handlers and place in the
                // collection stay the same.
                internalGroup.SetBusinessGroup(businessGroup);

                // Phased-array and FMC/TFM groups return the connector to its default voltage
                // after the swap.
                if (newGroupTechnology == Technology.PhasedArray || newGroupTechnology == Technology.FMCTFM)
                {
                    _phasedArrayTechnology.BusinessTechnology.TryGetConnector(connectorIdentifier, out IPhasedArrayConnector phasedArrayConnector);
                    phasedArrayConnector.FallBackToDefaultVoltage();
                }
            }
        }

        /// <summary>
        /// Handed to FormationSettings as a delegate. A DualLinear formation needs an FMC/TFM
        /// business group and every other allowed type needs a phased-array one; GO and
        /// NoModification are refused with InvalidOperationException.
        /// </summary>
        private void ChangeBusinessGroup(uint groupId, FormationType newFormationType)
        {
            Group group = _groupCollection.FirstOrDefault(g => g.BusinessGroup.ID == groupId);
            if (group == null)
            {
                throw new KeyNotFoundException("No group with such id " + groupId);
            }

            if (newFormationType == FormationType.GO || newFormationType == FormationType.NoModification)
            {
                throw new InvalidOperationException("Cannot change group formation to " + newFormationType);
            }

            ChangeBusinessGroup(group, newFormationType == FormationType.DualLinear ? Technology.FMCTFM : Technology.PhasedArray);
        }

        /// <summary>
        /// Scales 80 by the percentage mode; for example, mode 100 gives ratio 1 and amplitude 80,
        /// and mode 50 gives ratio 0.5 and amplitude 160.
        /// </summary>
        private double GetDefaultReferenceAmplitude()
        {
            double ratio = this._percentageMode / 100;
            return 80.0 / ratio;
        }

        /// <summary>
        /// Wraps a group that the business layer added on its own. A probe assembly must be found,
        /// or created for a conventional connector, or InvalidOperationException is thrown. The
        /// standard default setup is used without a TOFD check.
        /// </summary>
        private void AddGroup(IContextGroup businessGroup)
        {
            if (businessGroup == null)
            {
                return;
            }

            IInternalProbeAssembly probeAssembly = this.GetModelProbeAssemblyForGroup(businessGroup, true);
            if (probeAssembly == null)
            {
                throw new InvalidOperationException(string.Format("Probe not found for group {0}.", businessGroup.ID));
            }

            GroupSetup groupSetup = GetDefaultGroupSetup(businessGroup.ID, businessGroup.GroupTechnology.Convert(), businessGroup.ConnectorTechnology.Convert());
            // Passes the user name as the generated name; GetDefaultGroupSetup sets both to the
            // same string.
            AddGroup(businessGroup, groupSetup, probeAssembly, groupSetup.UserName);
        }

        /// <summary>
        /// Builds and registers one model group. The FormationSettings factory captures this
        /// class's shared services and callbacks (technology change, connector count,
        /// formation-availability notice and formation-type rule), while Group supplies the
        /// per-group business group, getters, correction and unit types and probe.
        /// </summary>
        private IGroup AddGroup(IContextGroup businessGroup, GroupSetup groupSetup, IInternalProbeAssembly probeAssembly, string autoName)
        {
            Group.FormationSettingsBuilder formationSettingsBuilder = (
                IContextGroup bGroup,
                Func<double> percentageModeGetter,
                Func<IVelocity> velocityGetter,
                UltrasoundCorrectionType correctionType,
                UltrasoundUnitType unitType,
                IInternalProbe probe)
                    => new FormationSettings(
                        this._phasedArrayTechnology.BusinessTechnology,
                        _fullMatrixCaptureTechnology,
                        this._specimen,
                        bGroup,
                        _businessCalibrationService,
                        percentageModeGetter,
                        velocityGetter,
                        correctionType,
                        unitType,
                        probe,
                        _haveMoreThanOneGroup,
                        this.ChangeBusinessGroup,
                        this.GetConnectorsInUseQuantity,
                        _playbackCommandManager,
                        _businessPipelineConfigurator,
                        this.OnAvailableFormationChanged,
                        CanChangeFormationTypeTo);

            Group newGroup = new Group(businessGroup, CScanDataAccessor, _percentageMode, groupSetup, probeAssembly, autoName, _specimen, formationSettingsBuilder, _businessPipelineConfigurator, _businessCalibrationService, _notifyModelSetupChanged, _zoomAvailabilityRules, _inspection, _availableReadings, _playbackCommandManager);
            // Groups built before SetStateMachine receive null here and are updated when
            // SetStateMachine is called.
            newGroup.SetStateMachine(_stateMachine);
            // Every group's formation-type change triggers a recompute of all groups' available
            // types, because the coupling-check limit depends on the other groups.
            newGroup.FormationSettings.Type.PropertyChanged += OnGroupFormationTypePropertyChanged;
            if (IsModelGroupTechnologyConventional(newGroup))
            {
                newGroup.FormationSettings.Conventional.Value.InspectionTechnique.PropertyChanged += OnInspectionTechniqueChanged;
                newGroup.FormationSettings.Conventional.Value.TransceiverMode.PropertyChanged += OnTransceiverModeChanged;
            }
            // Adding to the collection raises CollectionChanged, which is forwarded to this list's
            // subscribers once the constructor has hooked it.
            _groupCollection.Add(newGroup);
            OnGroupQuantityChanged();

            if (newGroup.InternalFormationSettings.IsFormationTofd())
            {
                this._notifyTofdGroupAdded?.Invoke();
            }

            return newGroup;
        }

        /// <summary>
        /// Reacts only when a value is set to PitchCatch, and then resets the connector's editable
        /// probe only if the currently selected group is conventional; the sender's own group is
        /// not consulted.
        /// </summary>
        private void OnTransceiverModeChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName != "Value")
            {
                return;
            }
            if(((IChoiceProperty<TransceiverMode>)sender).Value != TransceiverMode.PitchCatch)
            {
                return;
            }
            if(IsModelGroupTechnologyConventional(CurrentSelection.Value))
            {
                ResetUnknownEditableProbeToDefault();
            }
        }

        /// <summary>
        /// When a conventional group is selected, a technique change resets the editable probe and
        /// then refreshes the selected group's probe assembly for TOFD or for standard use,
        /// according to the new technique.
        /// </summary>
        private void OnInspectionTechniqueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                return;
            }
            if (IsModelGroupTechnologyConventional(CurrentSelection.Value))
            {
                ResetUnknownEditableProbeToDefault();
                if (WentIntoTofd())
                {
                    GetCurrentGroup().InternalProbeAssembly.RefreshForTofd();
                }
                else
                {
                    GetCurrentGroup().InternalProbeAssembly.RefreshForStandard();
                }
            }
        }

        /// <summary>
        /// True only when the selected group has conventional settings and their technique is TOFD.
        /// </summary>
        private bool WentIntoTofd()
        {
            return CurrentSelection.Value.FormationSettings.Conventional != null && CurrentSelection.Value.FormationSettings.Conventional.Value.InspectionTechnique.Value == SingleElement.InspectionTechnique.Tofd;
        }

        /// <summary>
        /// Sends the selected group's connector ID, inspection technique and pulser probe
        /// configuration to the conventional connector; the selected group must have conventional
        /// settings and a source probe assembly.
        /// </summary>
        private void ResetUnknownEditableProbeToDefault()
        {
            IGroup currentGroup = CurrentSelection.Value;
            SingleElement.InspectionTechnique inspectionTechnique = currentGroup.FormationSettings.Conventional.Value.InspectionTechnique.Value;

            ConnectorIdentifier connectorIdentifier = new ConnectorIdentifier((uint)currentGroup.SourceProbeAssembly.Value.ConnectorIdentifier.Id);
            ProbeConfigurationType probeConfigurationType = currentGroup.SourceProbeAssembly.Value.Pulser.ProbeConfiguration.Value;

            _conventionalTechnology.InternalConnector.ResetUnknownEditableProbeToDefault(connectorIdentifier, inspectionTechnique, probeConfigurationType);
        }

        /// <summary>
        /// Allows only one coupling-check group per pulser: false if any other group (different ID)
        /// on the same pulser already uses CouplingCheck. Excluding the group's own ID lets a group
        /// that already has it keep it.
        /// </summary>
        private bool IsCouplingCheckAvailable(IInternalProbe probe, uint groupId)
        {
            foreach (Group group in _groupCollection)
            {
                if (group.ID != groupId && group.InternalProbeAssembly.InternalPulser == probe
                    && group.FormationSettings.Type.Value == FormationType.CouplingCheck)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule per source probe assembly, with no exclusion; a null assembly always gives
        /// true.
        /// </summary>
        private bool IsCouplingCheckAvailable(IProbeAssembly probe)
        {
            foreach (Group group in _groupCollection)
            {
                if (probe is not null && group.SourceProbeAssembly.Value == probe
                    && group.FormationSettings.Type.Value == FormationType.CouplingCheck)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The business group's own rule must allow the type, and for CouplingCheck the pulser must
        /// not already carry one in another group.
        /// </summary>
        private bool CanChangeFormationTypeTo(FormationType formationType, IInternalProbe probe, IContextGroup group)
        {
            bool canChange = group.CanChangeFormationTypeTo(formationType);
            bool isCouplingCheckAvailable = true;

            if (formationType == FormationType.CouplingCheck)
            {
                isCouplingCheckAvailable = IsCouplingCheckAvailable(probe, group.ID);
            }

            return canChange && isCouplingCheckAvailable;
        }

        /// <summary>
        /// A formation-type change can free or take the single coupling-check slot, so the
        /// connectors' add state and every group's list of available types are refreshed.
        /// </summary>
        private void OnGroupFormationTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                NotifyCanAddProbeAssemblyChanged();

                foreach (Group group in _groupCollection)
                {
                    group.InternalFormationSettings.UpdateAvailableFormationTypes();
                }
            }
        }

        /// <summary>
        /// Computes and applies default beams for a new group according to its technology pair.
        /// Phased-array on phased-array first adjusts sectorial parameters whose delays are invalid
        /// for the pulser; conventional on either connector calculates directly, and conventional
        /// on conventional takes its parameters from the conventional factory but uses the
        /// phased-array beam generator. FMC/TFM on phased-array needs no setup here; any other pair
        /// throws NotImplementedException.
        /// </summary>
        private void ConfigureDefaultFormationForGroup(IContextGroup group, IProbeAssembly probeAssembly)
        {
            IPhasedArrayConventionalContextGroup phasedArrayConventionalGroup = group as IPhasedArrayConventionalContextGroup;
            if (group.GroupTechnology == Minoza.BusinessCore.Technology.PhasedArray && group.ConnectorTechnology == Minoza.BusinessCore.Technology.PhasedArray)
            {
                IPhasedArrayTechnology technology = _phasedArrayTechnology.BusinessTechnology;

                IBeamGenerator beamGenerator = technology.BeamGenerator;

                technology.GroupBeamParametersFactory.SetContextGroup(group);
                ICommonBeamGenerationParameters parameters = technology.GroupBeamParametersFactory.RecreateBeamGenerationParameters();

                SectorialFormation.AdjustFormationIfDelaysAreInvalid(phasedArrayConventionalGroup, probeAssembly.Pulser, parameters as ISectorialBeamGenerationParameters, null);

                beamGenerator.Calculate(parameters, true);
                beamGenerator.Configure(parameters, phasedArrayConventionalGroup);
            }
            else if (group.GroupTechnology == Minoza.BusinessCore.Technology.Conventional && group.ConnectorTechnology == Minoza.BusinessCore.Technology.PhasedArray)
            {
                IPhasedArrayTechnology technology = _phasedArrayTechnology.BusinessTechnology;

                IBeamGenerator beamGenerator = technology.BeamGenerator;
                technology.GroupBeamParametersFactory.SetContextGroup(group);
                ICommonBeamGenerationParameters parameters = technology.GroupBeamParametersFactory.RecreateBeamGenerationParameters();

                beamGenerator.Calculate(parameters, true);
                beamGenerator.Configure(parameters, phasedArrayConventionalGroup);
            }
            else if (group.GroupTechnology == Minoza.BusinessCore.Technology.Conventional && group.ConnectorTechnology == Minoza.BusinessCore.Technology.Conventional)
            {
                IBeamGenerator beamGenerator = _phasedArrayTechnology.BusinessTechnology.BeamGenerator;

                _conventionalTechnology.BusinessTechnology.GroupBeamParametersFactory.SetContextGroup(group);
                ICommonBeamGenerationParameters parameters = _conventionalTechnology.BusinessTechnology.GroupBeamParametersFactory.RecreateBeamGenerationParameters();

                beamGenerator.Calculate(parameters, true);
                beamGenerator.Configure(parameters, phasedArrayConventionalGroup);
            }
            else if (group.GroupTechnology == Minoza.BusinessCore.Technology.FMCTFM && group.ConnectorTechnology == Minoza.BusinessCore.Technology.PhasedArray)
            {
            }
            else
            {
                throw new NotImplementedException(string.Format("Default formation for group technology {0} on connector technology {1} is not implemented.", group.GroupTechnology, group.ConnectorTechnology));
            }
        }

        /// <summary>
        /// Starts from the technology's default setup, then stamps the ID and a freshly generated
        /// name, which also becomes the user name.
        /// </summary>
        private GroupSetup GetDefaultGroupSetup(uint groupId, Technology groupTechnology, Technology connectorTechnology)
        {
            GroupSetup groupSetup = DefaultState.GetGroupSetup(groupTechnology);
            groupSetup.ID = groupId;
            groupSetup.AutoName = this.GetNextGroupAutoName(groupTechnology, connectorTechnology);
            groupSetup.UserName = groupSetup.AutoName;

            return groupSetup;
        }
        /// <summary>
        /// TOFD defaults are always taken from the conventional default, whatever group technology
        /// is passed, and switch the ultrasound correction to depth; the connector technology still
        /// decides the generated name.
        /// </summary>
        private GroupSetup GetDefaultTofdGroupSetup(uint groupId, Technology groupTechnology, Technology connectorTechnology)
        {
            GroupSetup groupSetup = GetDefaultGroupSetup(groupId, Technology.Conventional , connectorTechnology);
            groupSetup.UltrasoundCorrectionType = Minoza.Model.Setup.Enums.UltrasoundCorrectionType.Depth;
            return groupSetup;
        }

        /// <summary>
        /// The generated name follows the target technology pair, but the source's user name is
        /// copied, so the caller must make it unique where needed.
        /// </summary>
        private GroupSetup GetCopiedGroupSetup(IInternalGroup internalSourceGroup, uint newGroupId, Technology targetGroupTechnology, Technology targetConnectorTechnology)
        {
            GroupSetup groupSetup = Group.ExtractSetup(internalSourceGroup);
            groupSetup.ID = newGroupId;
            groupSetup.AutoName = this.GetNextGroupAutoName(targetGroupTechnology, targetConnectorTechnology);
            groupSetup.UserName = internalSourceGroup.UserName.Value;

            return groupSetup;
        }
        

        /// <summary>
        /// The first delegate raises the ignore flag and the second lowers it; callers wrap
        /// business-list edits in a using block so the handler stays quiet only for that span.
        /// </summary>
        private ScopeWrapper GetIgnoreGroupCollectionEventsWrapper()
        {
            return new ScopeWrapper(
                () =>
                {
                    _ignoreGroupCollectionEvents = true;
                },
                () =>
                {
                    _ignoreGroupCollectionEvents = false;
                });
        }

        /// <summary>
        /// Mirrors changes that the business layer made itself. Adds tell both technologies the
        /// count changed and wrap each new item; removes unwrap each old item and refresh the
        /// count-dependent state. Replace and Reset are refused by throwing, and Move changes
        /// nothing.
        /// </summary>
        private void OnGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (_ignoreGroupCollectionEvents)
            {
                return;
            }

            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    _conventionalTechnology.OnGroupQuantityChanged();
                    _phasedArrayTechnology.OnGroupQuantityChanged();

                    for (int i = 0; i < eventArgs.NewItems.Count; i++)
                    {
                        IContextGroup item = eventArgs.NewItems[i] as IContextGroup;
                        this.AddGroup(item);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    throw new NotImplementedException();

                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < eventArgs.OldItems.Count; i++)
                    {
                        IContextGroup item = eventArgs.OldItems[i] as IContextGroup;
                        this.RemoveModelGroupWrappingBusinessGroup(item);
                    }
                    OnGroupQuantityChanged();
                    break;

                case NotifyCollectionChangedAction.Reset:
                    throw new InvalidOperationException();

                case NotifyCollectionChangedAction.Move:
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// A new phased-array adapter can change which probe assembly each connector holds, so all
        /// groups re-resolve theirs.
        /// </summary>
        private void OnPhasedArrayTechnologyAdapterChanged()
        {
            UpdateAllGroupsProbe();
        }

        /// <summary>
        /// A new group on the multi-element connector becomes FMC/TFM if any FMC/TFM group already
        /// exists, otherwise phased-array. Only in the phased-array case, and only if a
        /// conventional group exists, is dual-linear corrosion turned off first.
        /// </summary>
        private IGroup OnMultiElementConnectorAddGroup(ConnectorIdentifier connectorIdentifier, ProbeAssembly probeAssembly)
        {
            bool hasTotalFocusingMethodGroups = _groupCollection.Any(group => group.GroupTechnology.Value == Technology.FMCTFM);
            if (!hasTotalFocusingMethodGroups)
            {
                this.AdjustIfNeededAvailableValuesForProbeType();
            }

            return Add(connectorIdentifier, (IInternalProbeAssembly)probeAssembly, hasTotalFocusingMethodGroups ? Technology.FMCTFM : Technology.PhasedArray, Technology.PhasedArray);
        }

        private void AdjustIfNeededAvailableValuesForProbeType()
        {
            bool hasUtOnPa = _groupCollection.Any(g => g.GroupTechnology.Value == Technology.Conventional);
            if (hasUtOnPa)
            {
                _phasedArrayTechnology.SetDualLinearCorrosionAvailabilityForCurrentGroup(false);
            }
        }

        /// <summary>
        /// Conventional group on a phased-array connector.
        /// </summary>
        private IGroup OnSingleElementConnectorUtPaAddGroup(ConnectorIdentifier connectorIdentifier, ProbeAssembly probeAssembly)
        {
            return Add(connectorIdentifier, (IInternalProbeAssembly)probeAssembly, Technology.Conventional, Technology.PhasedArray);
        }

        /// <summary>
        /// Conventional group on a conventional connector.
        /// </summary>
        private IGroup OnSingleElementConnectorUtUtAddGroup(ConnectorIdentifier connectorIdentifier, ProbeAssembly probeAssembly)
        {
            return Add(connectorIdentifier, (IInternalProbeAssembly)probeAssembly, Technology.Conventional, Technology.Conventional);
        }

        /// <summary>
        /// Asks the business layer about the same technology that OnMultiElementConnectorAddGroup
        /// would create, and requires the model-side formation rules to agree; the validation
        /// details are discarded.
        /// </summary>
        internal bool OnCanAddOneDefaultPhasedArrayGroup(IProbeAssembly probeAssembly)
        {
            IList<ValidationType> validationTypes;
            bool hasTotalFocusingMethodGroups = _groupCollection.Any(group => group.GroupTechnology.Value == Technology.FMCTFM);
            bool businessCanAdd = _businessGroups.CanCreateDefaultGroup(hasTotalFocusingMethodGroups ? Minoza.BusinessCore.Technology.FMCTFM : Minoza.BusinessCore.Technology.PhasedArray, out validationTypes);

            bool modelCanAdd = CanModelAddOneDefaultPhasedArrayGroup(probeAssembly);

            return businessCanAdd && modelCanAdd;
        }

        /// <summary>
        /// Only the business rule applies to conventional groups.
        /// </summary>
        internal bool OnCanAddOneDefaultConventionalGroup(IProbeAssembly probeAssembly)
        {
            IList<ValidationType> validationTypes;
            return _businessGroups.CanCreateDefaultGroup(Minoza.BusinessCore.Technology.Conventional, out validationTypes);
        }

        /// <summary>
        /// An empty list always allows a group. A selected group in ZeroWithOverlap blocks new
        /// ones. Otherwise there must be room for one more Center group, or else room for a
        /// CouplingCheck group on a probe assembly that has none yet.
        /// </summary>
        private bool CanModelAddOneDefaultPhasedArrayGroup(IProbeAssembly probeAssembly)
        {
            if (Count == 0)
            {
                return true;
            }
            if (CurrentSelection.Value.FormationSettings.Type.Value == FormationType.ZeroWithOverlap)
            {
                return false;
            }
            if(_businessGroups.CanAddNGroupsOfType(1, FormationType.Center))
            {
                return true;
            }

            return _businessGroups.CanAddNGroupsOfType(1, FormationType.CouplingCheck) && probeAssembly != null && this.IsCouplingCheckAvailable(probeAssembly);
        }

        /// <summary>
        /// Same checks as CanModelAddOneDefaultPhasedArrayGroup, except that the coupling-check
        /// fallback does not look at any probe assembly.
        /// </summary>
        private bool CanModelAddGroup()
        {
            if (Count == 0)
            {
                return true;
            }

            if (CurrentSelection.Value.FormationSettings.Type.Value == FormationType.ZeroWithOverlap)
            {
                return false;
            }

            if (_businessGroups.CanAddNGroupsOfType(1, FormationType.Center))
            {
                return true;
            }

            return _businessGroups.CanAddNGroupsOfType(1, FormationType.CouplingCheck);
        }

        /// <summary>
        /// Non-coupling-check groups pass; a coupling-check group can be cloned only if some
        /// multi-element probe assembly has no coupling-check group yet.
        /// </summary>
        private bool CanCloneCouplingCheckGroup(IInternalGroup sourceGroup)
        {
            if(sourceGroup.FormationSettings.Type.Value != FormationType.CouplingCheck)
            {
                return true;
            }

            foreach(IProbeAssembly probeAssembly in _phasedArrayTechnology.InternalMultiElementConnector.ProbeAssemblies)
            {
                if(IsCouplingCheckAvailable(probeAssembly))
                {
                    return true;
                }
            }

            return false;
        }

        internal bool OnCanCloneGroup(IGroup sourceGroup)
        {
            Group group = InternalGetGroup(sourceGroup.ID);

            // FMC/TFM groups are checked through their plain business group; the others through
            // their phased-array conventional business group.
            IContextGroup contextGroup = group.GroupTechnology.Value != Technology.FMCTFM
                ? group.BusinessPhasedArrayConventionalGroup
                : group.BusinessGroup;
            
            bool businessCanClone = _businessGroups.CanCloneGroup(contextGroup, out IList<ValidationType> _);
            bool modelCanAdd = CanModelAddGroup();
            bool canCloneCouplingCheckGroup = CanCloneCouplingCheckGroup(group);
            return businessCanClone && modelCanAdd && canCloneCouplingCheckGroup;
        }

        /// <summary>
        /// A coupling-check group can only be cloned onto an assembly that does not already carry
        /// one.
        /// </summary>
        internal bool OnCanCloneGroupOnProbe(IGroup sourceGroup, IProbeAssembly probeAssembly)
        {
            if(sourceGroup.FormationSettings.Type.Value != FormationType.CouplingCheck)
            {
                return true;
            }

            return IsCouplingCheckAvailable(probeAssembly);
        }

        /// <summary>
        /// Collects the business groups of every model group on this assembly; the business layer
        /// decides on the whole set, and the model must also allow one more group.
        /// </summary>
        internal bool OnCanCloneProbeAssembly(IProbeAssembly probeAssembly)
        {
            var contextGroupList = _groupCollection.Where(group => probeAssembly == group.SourceProbeAssembly.Value)
                                                   .Select(group => group.BusinessGroup)
                                                   .ToList();

            IList<ValidationType> validationTypes;
            bool businessCanClone = _businessGroups.CanCloneGroups(contextGroupList, out validationTypes);
            bool modelCanAdd = CanModelAddGroup();
            return businessCanClone && modelCanAdd;
        }

        /// <summary>
        /// Clones every group on the source assembly onto the new assembly and connector, in
        /// collection order. The source list is a snapshot, since each Add grows the collection.
        /// Each clone's user name is made unique against the source groups and the clones made
        /// before it.
        /// </summary>
        private IReadOnlyList<IGroup> OnCloneProbeAssemblyGroups(IProbeAssembly sourceProbeAssembly, IInternalProbeAssembly newProbeAssembly, ConnectorIdentifier connectorIdentifier)
        {
            if (!OnCanCloneProbeAssembly(sourceProbeAssembly))
            {
                throw new InvalidOperationException("Can't clone this probe assembly");
            }

            var sourceConnectorGroups = _groupCollection.Where(group => sourceProbeAssembly == group.SourceProbeAssembly.Value)
                                                       .ToList();

            var groups = new List<IGroup>();
            foreach (IInternalGroup internalGroup in sourceConnectorGroups)
            {
                IGroup group = Add(internalGroup, newProbeAssembly, connectorIdentifier);

                var tempList = new List<IGroup>();
                tempList.AddRange(sourceConnectorGroups);
                tempList.AddRange(groups);

                MakeGroupUsernameUnique(tempList, group);
                groups.Add(group);
            }

            return groups;
        }

        /// <summary>
        /// Tries index 1, 2, 3 and so on until a name is unused for this technology pair; for
        /// example, with GR-1 and GR-3 taken, it returns GR-2.
        /// </summary>
        private string GetNextGroupAutoName(Technology groupTechnology, Technology connectorTechnology)
        {
            List<string> usedAutoNames = _groupCollection.GetGroupUsedAutoNames(groupTechnology, connectorTechnology);
            int nextNameIndex = 0;
            string newAutoName;
            do
            {
                nextNameIndex++;
                newAutoName = GetNextGroupAutoName(groupTechnology, connectorTechnology, nextNameIndex);
            } while (usedAutoNames.Contains(newAutoName));

            return newAutoName;
        }

        /// <summary>
        /// Maps the technology pair to its name format; a pair that matches none of the four kinds
        /// throws NotImplementedException.
        /// </summary>
        private static string GetNextGroupAutoName(Technology groupTechnology, Technology connectorTechnology, int nextNameIndex)
        {
            if (GroupCollection.IsGroupPhasedArray(groupTechnology, connectorTechnology))
            {
                return string.Format(PhasedArrayGroupAutoName, nextNameIndex);
            }
            else if (GroupCollection.IsGroupUtOnPa(groupTechnology, connectorTechnology))
            {
                return string.Format(UtOnPaGroupAutoName, nextNameIndex);
            }
            else if (GroupCollection.IsGroupUtOnUt(groupTechnology, connectorTechnology))
            {
                return string.Format(UtOnUtGroupAutoName, nextNameIndex);
            }
            else if (GroupCollection.IsGroupTotalFocusingMethod(groupTechnology, connectorTechnology))
            {
                return string.Format(TotalFocusingMethodGroupAutoName, nextNameIndex);
            }

            throw new NotImplementedException($"Default setup not found for group technology {groupTechnology} and connector technology {connectorTechnology}.");
        }

        /// <summary>
        /// Leaves the name alone if nothing in the list shares it. Otherwise it strips every
        /// parenthesised part and trims, and uses that base if free; failing that, it appends "
        /// (2)", " (3)" and so on until free. For example, a clone named "Weld (2)" beside "Weld"
        /// and "Weld (2)" becomes "Weld (3)".
        /// </summary>
        private void MakeGroupUsernameUnique(List<IGroup> groups, IGroup group)
        {
            if (groups.All(x => x.UserName.Value != group.UserName.Value))
            {
                return;
            }

            Regex regex = new Regex(@"\(([^\)]+)\)");
            string username = regex.Replace(group.UserName.Value, "").Trim();

            if (groups.All(x => x.UserName.Value != username))
            {
                group.UserName.Value = username;
            }
            else
            {
                string newUserName;
                int count = 2;
                do
                {
                    newUserName = string.Format("{0} ({1})", username, count++);
                }
                while (groups.Any(x => x.UserName.Value == newUserName));

                group.UserName.Value = newUserName;
            }
        }

        /// <summary>
        /// Re-raises model collection changes with this list as the sender.
        /// </summary>
        private void OnModelGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Typed overload for internal callers; same lookup as the public TryGetById.
        /// </summary>
        public bool TryGetById(uint groupIdentifier, out IInternalGroup group)
        {
            bool found = _groupCollection.TryGetById(groupIdentifier, out Group iGroup);
            group = iGroup;
            return found;
        }

        /// <summary>
        /// Resolves the selector's value by ID; returns null if that ID is no longer in the
        /// collection.
        /// </summary>
        public IInternalGroup GetCurrentGroup()
        {
            uint groupId = this.GroupSelector.Value.ID;
            return this.GetGroupOrDefault(groupId);
        }

        public IInternalGroup GetGroup(uint groupIdentifier)
        {
            return this.GetGroupOrDefault(groupIdentifier);
        }
        
        /// <summary>
        /// Stored so that groups created later receive it in AddGroup, and pushed to all current
        /// groups.
        /// </summary>
        public void SetStateMachine(IInternalStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
            foreach(Group group in _groupCollection)
            {
                group.SetStateMachine(stateMachine);
            }
        }

        public void SetCScanDataAccessor(ICScanDataAccessor cScanDataAccessor)
        {
            CScanDataAccessor = cScanDataAccessor;
            foreach (Group group in this._groupCollection)
            {
                group.SetCScanDataAccessor(cScanDataAccessor);
            }
        }

        /// <summary>
        /// Forwards the state change to each group in collection order.
        /// </summary>
        public void OnStateChanged()
        {
            foreach (Group group in _groupCollection)
            {
                group.OnStateChanged();
            }
        }
        
        /// <summary>
        /// Dual-linear corrosion is offered only while the selected group's formation type can be
        /// ZeroWithOverlap.
        /// </summary>
        private void OnAvailableFormationChanged()
        {
            this._phasedArrayTechnology.SetDualLinearCorrosionAvailabilityForCurrentGroup(this.IsZeroWithOverlapAvailableForCurrentGroup());
        }

        private bool IsZeroWithOverlapAvailableForCurrentGroup()
        {
            IGroup currentGroup = _groupSelector.Value;
            // With no selection the answer is false.
            return currentGroup != null ? currentGroup.FormationSettings.Type.AvailableValues.Contains(FormationType.ZeroWithOverlap) : false;
        }
        
        private static bool IsModelGroupTechnologyConventional(IGroup modelGroup)
        {
            return modelGroup.GroupTechnology.Value == Technology.Conventional;
        }
    }
}
