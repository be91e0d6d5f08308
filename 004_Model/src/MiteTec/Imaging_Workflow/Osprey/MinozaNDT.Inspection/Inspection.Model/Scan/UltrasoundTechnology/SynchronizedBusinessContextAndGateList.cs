/*
 * Keeps the model's gates and contexts mirrored to a business context group. In the default mode,
 * all contexts share one group-level GateCollection built from the group's gates. In
 * gate-by-context mode, each context gets its own gates built from its business context's gates.
 * Contexts are rebuilt on business law-formation or gate-collection changes, reusing those whose
 * ID maps to the same business context, and rebuilt without reuse when the mode is switched. Unit
 * and correction-type changes from the ultrasound settings are forwarded to the gates, and gate
 * IsEnabled changes and business GatesChanged are re-raised as this class's events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Diagnostic;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Gate;
using IGateCollection = Minoza.Model.UltrasoundTechnology.Gate.IGateCollection;


namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class SynchronizedBusinessContextAndGateList : ISynchronizedBusinessContextAndGateList
    {
        #region Events
        public event EventHandler GateCollectionChanged;
        public event EventHandler GatesChanged;
        public event Action IsEnabledChanged;
        #endregion Events




        #region _members
        private readonly IInternalUltrasoundUnitTypeSettings _ultrasoundUnitTypeSettings;
        private readonly IModelGateFactory _contextGateFactory;

        private IPhasedArrayConventionalContextGroup _businessContextGroup;
        /// <summary>
        /// Cached at registration so that unsubscribing targets the same collection instance that
        /// was subscribed, even if the group later returns another one.
        /// </summary>
        private Minoza.BusinessCore.IGateCollection _businessGatesCollection;
        private GateCollection _modelGatesCollection;
        private ContextCollection _contextsCollection;
        /// <summary>
        /// Chooses how contexts get their gates and which gates ExecuteActionOnAllGates visits. It
        /// starts false.
        /// </summary>
        private bool _areGateByContext;

        private CScanGateAccessor _gateAccessor;

        private readonly GateSynchronizerSourceUpdater _gateSynchronizerSourceUpdater;

        private readonly IInternalAScanWindow _aScanWindow;

        #endregion



        #region properties
        public IContextCollection Contexts { get { return _contextsCollection; } }
        public IGateCollection Gates { get { return _modelGatesCollection; } }
        public IInternalCscanGateAccessor CScanGateAccessor { get { return _gateAccessor; } }
        public ContextCollection InternalContextCollection { get { return _contextsCollection; } }
        #endregion



        #region constructor
        public SynchronizedBusinessContextAndGateList(
            IPhasedArrayConventionalContextGroup businessContextGroup,
            IModelGateFactory contextGateFactory,
            IInternalAScanWindow aScanWindow,
            IPlaybackCommandManager playbackCommandManager, 
            IBusinessPipelineConfigurator businessPipelineConfigurator)

        {
            _businessContextGroup = businessContextGroup;
            _aScanWindow = aScanWindow;
            _ultrasoundUnitTypeSettings = aScanWindow.UltrasoundUnitTypeSettings;
            _areGateByContext = false;
            _contextGateFactory = contextGateFactory;

            _modelGatesCollection = new GateCollection();
            // Contexts are built in shared mode while _modelGatesCollection is still empty. They
            // hold that same collection object, which SynchronizeGateCollectionFromBusinessGroup
            // fills later by swapping its contents.
            _contextsCollection = new ContextCollection(GetSynchronizedContextsFromBusiness(new Dictionary<uint, Context>()), playbackCommandManager, businessPipelineConfigurator, businessContextGroup.ID);

            _gateSynchronizerSourceUpdater = new GateSynchronizerSourceUpdater(Gates, _aScanWindow.SourceSynchronization);

            // These handlers sit in lists owned by the settings object, so Dispose must remove
            // them.
            _ultrasoundUnitTypeSettings.AdditionalCorrectionTypeHandlers.Add(OnUltrasoundCorrectionTypeChanged);
            _ultrasoundUnitTypeSettings.AdditionalUnitTypeHandlers.Add(OnUltrasoundUnitTypeChanged);

            // Gates are created before the accessor, which reads the filled Contexts and Gates,
            // and business events are hooked last.
            SynchronizeGateCollectionFromBusinessGroup();

            _gateAccessor = new CScanGateAccessor(Contexts, Gates);
            RegisterBusinessGroupEvents();
        }
        #endregion


        #region Methods
        #region Dispose
        /// <summary>
        /// A null _businessContextGroup marks the object as disposed, so a second call returns
        /// early. Gate disposal goes through ExecuteActionOnAllGates, so it follows the current
        /// mode.
        /// </summary>
        public void Dispose()
        {
            if (_businessContextGroup == null)
            {
                return;
            }
            DisposeGates();
            UnregisterFromIsEnabledChanged();
            _modelGatesCollection?.Dispose();
            _modelGatesCollection = null;
            DisposeContexts(_contextsCollection);
            _contextsCollection?.Dispose();
            _contextsCollection = null;
            _ultrasoundUnitTypeSettings.AdditionalCorrectionTypeHandlers.Remove(OnUltrasoundCorrectionTypeChanged);
            _ultrasoundUnitTypeSettings.AdditionalUnitTypeHandlers.Remove(OnUltrasoundUnitTypeChanged);
            UnregisterBusinessGroupEvents();
            _businessContextGroup = null;
            _businessGatesCollection = null;
            _gateAccessor?.Dispose();
            _gateAccessor = null;
            _gateSynchronizerSourceUpdater.Dispose();
        }
        #endregion

        #region Misc

        public void UpdateDistanceUnit()
        {
            // Under the velocity unit type, gates are not told about distance-unit changes.
            if (_ultrasoundUnitTypeSettings.UltrasoundUnitType.Value == UltrasoundUnitType.Vel)
            {
                return;
            }
            ExecuteActionOnAllGates(gate => gate.OnDistanceUnitChanged());
        }

        public void SetPercentageMode(double percentageMode, bool forceUpdate)
        {
            // Group-level gates are always notified. In gate-by-context mode, the per-context
            // gates are notified as well. In shared mode, the contexts hold the same group gates,
            // so a second pass would notify them twice.
            foreach (var gate in _modelGatesCollection)
            {
                gate.OnPercentageModeChanged(percentageMode, forceUpdate);
            }

            if (_areGateByContext)
            {
                ExecuteActionOnAllGates(gate => gate.OnPercentageModeChanged(percentageMode, forceUpdate));
            }
        }
        #endregion Misc

        /// <summary>
        /// In gate-by-context mode, visits each context's own gates. Otherwise it visits the shared
        /// group gates once, not once per context.
        /// </summary>
        public void ExecuteActionOnAllGates(Action<Gate.Gate> action)
        {
            if (_areGateByContext)
            {
                foreach (var context in _contextsCollection)
                {
                    foreach (var gate in context.InternalGates)
                    {
                        action(gate);
                    }
                }
            }
            else
            {
                foreach (var gate in _modelGatesCollection)
                {
                    action(gate);
                }
            }
        }

        public void SetGateByContextState(bool areGateByContext)
        {
            // Setting the current mode again does nothing. A real switch rebuilds every context
            // with new gates and reuses none, while the group-level gates stay as they are.
            if (_areGateByContext == areGateByContext)
            {
                return;
            }
            _areGateByContext = areGateByContext;
            SynchronizeContextsFromBusinessGroup(false);
        }

        public void UpdateFormationType(FormationType formationType)
        {
            _gateSynchronizerSourceUpdater.UpdateFormationType(formationType);
        }

        public void SetCurrentGateReadOnly(bool isReadOnly)
        {
            _gateAccessor.SetCurrentGateReadOnly(isReadOnly);
        }

        #region Private Methods

        private void OnUltrasoundCorrectionTypeChanged(UltrasoundCorrectionType correctionType)
        {
            ExecuteActionOnAllGates(gate => gate.OnGroupUltrasoundCorrectionTypeChanged(correctionType));
        }

        private void OnUltrasoundUnitTypeChanged(UltrasoundUnitType unitType)
        {
            ExecuteActionOnAllGates(gate => gate.OnGroupUltrasoundUnitTypeChanged(unitType));
        }


        /// <summary>
        /// With reuse, old contexts are indexed by ID. ToDictionary throws if two contexts share an
        /// ID. GetSynchronizedContextsFromBusiness removes each reused context from that
        /// dictionary, so only the leftovers are disposed. Without reuse, every old context is
        /// disposed, but only after the new list has been built.
        /// </summary>
        private void SynchronizeContextsFromBusinessGroup(bool tryReuseContexts)
        {
            if (tryReuseContexts)
            {
                Dictionary<uint, Context> backup = _contextsCollection.ToDictionary<Context, uint, Context>(context => context.ID, context => context);
                var newContexts = GetSynchronizedContextsFromBusiness(backup);
                DisposeContexts(backup.Values);
                _contextsCollection.Swap(newContexts);
            }
            else
            {
                var newContexts = GetSynchronizedContextsFromBusiness(new Dictionary<uint, Context>());
                DisposeContexts(_contextsCollection);
                _contextsCollection.Swap(newContexts);
            }
        }

        private static void DisposeContexts(IEnumerable<Context> contexts)
        {
            foreach (var context in contexts)
            {
                // Null entries are skipped.
                context?.Dispose();
            }
        }

        private void DisposeGates()
        {
            ExecuteActionOnAllGates(gate => gate?.Dispose());
        }

        /// <summary>
        /// ToList forces the lazy Select to run now, so reused contexts are removed from
        /// backupContexts before the caller disposes what remains. A context is reused only when
        /// its ID is found and its BusinessContext equals the incoming business context under ==.
        /// </summary>
        private IEnumerable<Context> GetSynchronizedContextsFromBusiness(IDictionary<uint, Context> backupContexts)
        {
            IEnumerable<Context> synchronizedContexts;

            if (_areGateByContext)
            {
                synchronizedContexts = _businessContextGroup.Contexts.Select(context =>
                {
                    Context synchronizedContext;
                    if (backupContexts.TryGetValue(context.ID, out synchronizedContext))
                    {
                        if (synchronizedContext.BusinessContext == context)
                        {
                            backupContexts.Remove(context.ID);
                            return synchronizedContext;
                        }
                    }
                    // A new context in gate-by-context mode gets its own GateCollection, created
                    // from that business context's gates with that context's refracted angle.
                    synchronizedContext = new Context(context, _aScanWindow, _ultrasoundUnitTypeSettings.UltrasoundCorrectionTypeValue, _businessContextGroup.Velocity.TotalVelocity, context.BeamPositioning.RefractedAngle);
                    var gates = new GateCollection();
                    foreach (var businessGate in context.Gates)
                    {
                        var modelGate = _contextGateFactory.Create(businessGate, context.BeamPositioning.RefractedAngle, _gateSynchronizerSourceUpdater, ModelEnumsConverter.RectificationTypeConverter.ConvertBack(_businessContextGroup.RectificationType.Value), _aScanWindow.SourceSynchronization.Value);
                        gates.Add(modelGate);
                    }
                    synchronizedContext.InitializeGateCollection(gates);
                    return synchronizedContext;
                }).ToList();
            }
            else
            {
                // In shared mode, the group gates first take the current correction and unit types
                // from the settings, and then every new context is given the same shared
                // collection.
                foreach (var contextInList in _modelGatesCollection)
                {
                    contextInList.OnGroupUltrasoundCorrectionTypeChanged(_ultrasoundUnitTypeSettings.UltrasoundCorrectionType.Value);
                    contextInList.OnGroupUltrasoundUnitTypeChanged(_ultrasoundUnitTypeSettings.UltrasoundUnitType.Value);
                }

                synchronizedContexts = _businessContextGroup.Contexts.Select(context =>
                {
                    Context synchronizedContext;
                    if (backupContexts.TryGetValue(context.ID, out synchronizedContext))
                    {
                        if (synchronizedContext.BusinessContext == context)
                        {
                            backupContexts.Remove(context.ID);
                            return synchronizedContext;
                        }
                    }
                    synchronizedContext = new Context(context, _aScanWindow, _ultrasoundUnitTypeSettings.UltrasoundCorrectionTypeValue, _businessContextGroup.Velocity.TotalVelocity, context.BeamPositioning.RefractedAngle);
                    synchronizedContext.InitializeGateCollection(_modelGatesCollection);
                    return synchronizedContext;
                }).ToList();
            }

            return synchronizedContexts;
        }

        /// <summary>
        /// Builds the new gate list before disposing the old gates. The first business context's
        /// refracted angle is used for every gate, so the group must have at least one context.
        /// IsEnabled subscriptions are removed before the swap and added after it; reversing that
        /// order would leave handlers on the disposed gates.
        /// </summary>
        private void SynchronizeGateCollectionFromBusinessGroup()
        {
            var gates = new List<Gate.Gate>();
            var businessGates = _businessContextGroup.Gates.Values;
            foreach (var businessGate in businessGates)
            {
                var gate = _contextGateFactory.Create(businessGate, _businessContextGroup.Contexts[0].BeamPositioning.RefractedAngle, _gateSynchronizerSourceUpdater, ModelEnumsConverter.RectificationTypeConverter.ConvertBack(_businessContextGroup.RectificationType.Value), _aScanWindow.SourceSynchronization.Value);
                gates.Add(gate);
            }

            foreach (var oldGate in _modelGatesCollection)
            {
                oldGate?.Dispose();
            }
            UnregisterFromIsEnabledChanged();
            _modelGatesCollection.Swap(gates);
            RegisterToIsEnabledChanged();
        }

        /// <summary>
        /// Rebuilds the group gates, refreshes the accessor and then raises GateCollectionChanged
        /// with the original sender and arguments.
        /// </summary>
        private void UpdatesGates(object sender, EventArgs args)
        {
            SynchronizeGateCollectionFromBusinessGroup();
            _gateAccessor.UpdateGates();
            var handler = GateCollectionChanged;
            handler?.Invoke(sender, args);
        }

        private void RegisterBusinessGroupEvents()
        {
            _businessContextGroup.LawFormationConfigurationChanged += OnLawFormationConfigurationChanged;
            _businessContextGroup.GateCollectionChanged += OnGateCollectionChanged;
            _businessGatesCollection = _businessContextGroup.Gates;
            _businessGatesCollection.GatesChanged += OnGatesChanged;
        }

        private void RegisterToIsEnabledChanged()
        {
            foreach (var gate in _modelGatesCollection)
            {
                gate.IsEnabledChanged += OnIsEnabledChanged;
            }
        }

        private void UnregisterFromIsEnabledChanged()
        {
            foreach (var gate in _modelGatesCollection)
            {
                gate.IsEnabledChanged -= OnIsEnabledChanged;
            }
        }

        private void OnIsEnabledChanged()
        {
            var handler = IsEnabledChanged;
            handler?.Invoke();
        }

        private void OnGatesChanged(object sender, EventArgs e)
        {
            var handler = GatesChanged;
            // Re-raised with this object as the sender instead of the business collection.
            handler?.Invoke(this, e);
        }

        private void UnregisterBusinessGroupEvents()
        {
            if (_businessContextGroup != null)
            {
                _businessContextGroup.LawFormationConfigurationChanged -= OnLawFormationConfigurationChanged;
                _businessContextGroup.GateCollectionChanged -= OnGateCollectionChanged;
            }
            if (_businessGatesCollection != null)
            {
                _businessGatesCollection.GatesChanged -= OnGatesChanged;
            }
        }


        private void OnLawFormationConfigurationChanged(object sender, EventArgs args)
        {
            //On flush les contextes pour ne pas laisser des contextes obsoletes (non utilises par aucun mode) on recree que les contextes utilises car ce sont eux qui sont utilises en cscan.
            SynchronizeContextsFromBusinessGroup(true);
            // Contexts are resynchronized before the gates are rebuilt, so the accessor refresh
            // sees both updated.
            UpdatesGates(sender, args);
        }

        private void OnGateCollectionChanged(object sender, EventArgs args)
        {
            // Follows the same steps as a law-formation change: contexts are resynchronized with
            // reuse, then the group gates are rebuilt and the change is announced.
            SynchronizeContextsFromBusinessGroup(true);
            UpdatesGates(sender, args);
        }
        #endregion
        #endregion
    }
}
