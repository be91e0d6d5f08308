/*
 * Keeps two alternative views of the C-scan gates: one keyed by GateID, built from the group's
 * gate list, and one keyed by ContextGateID, built by flattening the gates of every context. Each
 * rebuild fills the view for the current mode and clears the other one. AreGatesByContext reads
 * the mode flag and sends writes through SetGateByContexts, which stores the mode and rebuilds.
 * Each rebuild carries the selected gate over from whichever view held it. GetGate, read-only
 * changes and selection restore all act on the selector of the active view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary> Manage C-Scan gates by context or by group.</summary>
    internal sealed class CScanGateAccessor : IInternalCscanGateAccessor
    {
        private readonly IObservableReadOnlyList<IContext> _modelContexts;
        private readonly IObservableReadOnlyList<IGate> _modelGroupGates;

        private ValueProperty<bool> _areGatesByContext;
        private CScanGateCollection<GateID> _gatesByGroup;
        private CScanGateCollection<ContextGateID> _gatesByContext;

        /// <summary>
        /// Backing flag read by the AreGatesByContext getter; it is false at construction, so the
        /// first build in the constructor is by group.
        /// </summary>
        private bool _isByContextMode;

        #region Properties of the accessor

        public ICScanGateCollection<GateID> ByGroupGates
        {
            get { return _gatesByGroup; }
        }

        public ICScanGateCollection<ContextGateID> ByContextGates
        {
            get { return _gatesByContext; }
        }

        public IValueProperty<bool> AreGatesByContext
        {
            get { return _areGatesByContext; }
        }

        #endregion Properties of the accessor

        public CScanGateAccessor(IObservableReadOnlyList<IContext> modelContexts, IObservableReadOnlyList<IGate> modelGroupGates)
        {
            modelContexts.ThrowIfNull("modelContexts");
            modelGroupGates.ThrowIfNull("modelGroupGates");

            _modelContexts = modelContexts;
            _modelGroupGates = modelGroupGates;

            _gatesByGroup = new CScanGateCollection<GateID>();
            _gatesByContext = new CScanGateCollection<ContextGateID>();

            // Writes to this property store nothing themselves; they go to SetGateByContexts,
            // which records the new mode and rebuilds the views.
            _areGatesByContext = PropertiesUtils.CreateDelegatedValueProperty<bool>(() => _isByContextMode, SetGateByContexts);

            UpdateGates();
        }

        /// <summary> Dispose the object.</summary>
        public void Dispose()
        {
            // The accessor must not be used after Dispose, since the collections and the property
            // it reads are released and set to null.
            _gatesByContext?.Dispose();
            _gatesByContext = null;

            _gatesByGroup?.Dispose();
            _gatesByGroup = null;

            _areGatesByContext?.Dispose();
            _areGatesByContext = null;
        }

        private void SetGateByContexts(bool gatesByContext)
        {
            _isByContextMode = gatesByContext;
            UpdateGates();
        }

        public void UpdateGates()
        {
            if (AreGatesByContext.Value)
            {
                UpdateGatesByContext();
            }
            else
            {
                UpdateGatesByGroup();
            }
        }

        private void UpdateGatesByContext()
        {
            uint currentContextId = 0;
            uint currentGateId = 1;

            // When coming from group mode, the selected group gate keeps its ID and is paired with
            // context 0; for example, group gate 2 becomes ContextGateID(0, 2). With no selection
            // anywhere, context 0 and gate 1 are used.
            if (_gatesByGroup.Selector.Value != null)
            {
                currentGateId = _gatesByGroup.Selector.Value.ID;
            }
            else
            {
                IGate currentModelGate = _gatesByContext.Selector.Value;

                // The loop does not stop at a match, so if the same gate object appears under
                // several keys, the last key found is used.
                foreach (KeyValuePair<ContextGateID, IGate> pair in _gatesByContext.AsEnumerable())
                {
                    if (pair.Value == currentModelGate)
                    {
                        currentContextId = pair.Key.ContextID;
                        currentGateId = (uint) pair.Key.GateID;
                    }
                }
            }

            // Flattens every context's gates into pairs whose key joins the context ID and the
            // gate ID, so gates sharing an ID in different contexts stay distinct.
            var allContextGates = _modelContexts.SelectMany(context => context.Gates, (context, gate) => new KeyValuePair<ContextGateID, IGate>(new ContextGateID(context.ID, (GateID) gate.ID), gate));

            _gatesByContext.SetContents(allContextGates, new ContextGateID(currentContextId, (GateID) currentGateId));

            // The other view is emptied only after the active one is filled, because its selection
            // was read above to carry it over.
            _gatesByGroup.Clear();
        }

        private void UpdateGatesByGroup()
        {
            IGate currentModelGate = _gatesByGroup.Selector.Value;

            uint currentId;

            if (currentModelGate != null)
            {
                currentId = currentModelGate.ID;
            }
            else
            {
                // Coming from context mode, only the gate ID survives and the context is dropped;
                // 1 is used when neither view has a selection.
                var modelGate = _gatesByContext.Selector.Value;
                currentId = modelGate?.ID ?? 1;
            }

            var groupGates = _modelGroupGates.Select(gate => new KeyValuePair<GateID, IGate>((GateID) gate.ID, gate));

            _gatesByGroup.SetContents(groupGates, (GateID) currentId);

            _gatesByContext.Clear();
        }

        public IChoiceProperty<IGate> GetCurrentGateSelector()
        {
            if (!AreGatesByContext.Value)
            {
                return ByGroupGates.Selector;
            }

            return ByContextGates.Selector;
        }

        public IGate GetGate(uint gateId)
        {
            try
            {
                // In context mode several contexts may hold a gate with the same ID, and First
                // returns whichever comes earliest in AvailableValues. Any failure, including no
                // match, is rethrown as ArgumentException.
                return GetCurrentGateSelector().AvailableValues.First(g => g.ID == gateId);
            }
            catch (Exception)
            {
                throw new ArgumentException("the Gate Id is invalid");
            }
        }

        /// <summary> Set the read-only state of the current selected gate editor.</summary>
        /// <param name="isReadOnly"> Boolean specifying if the current gate editor is read-only.</param>
        public void SetCurrentGateReadOnly(bool isReadOnly)
        {
            if (AreGatesByContext.Value)
            {
                _gatesByContext.SetCurrentGateReadOnly(isReadOnly);
            }
            else
            {
                _gatesByGroup.SetCurrentGateReadOnly(isReadOnly);
            }
        }

        /// <summary>
        /// Restores the gate selection.
        /// </summary>
        /// <param name="areGatesByContext">If set to <c>true</c> the gates by context mode is active, if set to <c>false</c> the group gates are active.</param>
        /// <param name="selectedContextId">The current context id.</param>
        /// <param name="selectedGateId">Id of the selected gate.</param>
        public void RestoreGateSelection(bool areGatesByContext, uint selectedContextId, GateID selectedGateId)
        {
            // The mode is set before the selection because setting it goes through
            // SetGateByContexts, which rebuilds the views with a carried-over selection. Applying
            // the stored selection afterwards keeps it from being replaced.
            AreGatesByContext.Value = areGatesByContext;
            if (areGatesByContext)
            {
                ByContextGates.SetSelection(new ContextGateID(selectedContextId, selectedGateId));
            }
            else
            {
                ByGroupGates.SetSelection(selectedGateId);
            }
        }
    }
}
