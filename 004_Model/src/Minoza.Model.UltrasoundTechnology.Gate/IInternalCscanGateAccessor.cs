using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Gives the gates from which C-scans are made, with what the model needs inside.
    /// </summary>
    internal interface IInternalCscanGateAccessor : ICScanGateAccessor
    {
        /// <summary>
        /// Gets the are gates by context.
        /// </summary>
        IValueProperty<bool> AreGatesByContext { get; }

        /// <summary>
        /// Gets the by context gates.
        /// </summary>
        ICScanGateCollection<ContextGateID> ByContextGates { get; }

        /// <summary>
        /// Gets the by group gates.
        /// </summary>
        ICScanGateCollection<GateID> ByGroupGates { get; }

        /// <summary>
        /// Restores gate selection.
        /// </summary>
        void RestoreGateSelection(bool areGatesByContext, uint selectedContextId, GateID selectedGateId);
    }
}
