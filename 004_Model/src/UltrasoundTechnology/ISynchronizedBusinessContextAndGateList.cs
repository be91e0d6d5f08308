/*
 * Keeps contexts and gates together, and raises two events: one for gate collection changes and
 * one for gate changes. It also exposes the C-scan gate accessor, and takes calls for
 * gate-by-context state, percentage mode, distance unit and the current gate's read-only state.
 */
using System;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface ISynchronizedBusinessContextAndGateList
    {
        /// <summary>
        /// Separate from GatesChanged below, so subscribers can tell collection changes from gate
        /// changes.
        /// </summary>
        event EventHandler GateCollectionChanged;

        event EventHandler GatesChanged;

        IContextCollection Contexts { get; }

        IGateCollection Gates { get; }

        IInternalCscanGateAccessor CScanGateAccessor { get; }

        void SetGateByContextState(bool areGateByContext);

        /// <summary>
        /// forceUpdate is a separate flag passed with the new percentage value.
        /// </summary>
        void SetPercentageMode(double percentageMode, bool forceUpdate);

        void UpdateDistanceUnit();

        void SetCurrentGateReadOnly(bool isReadOnly);
    }
}
