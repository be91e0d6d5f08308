using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Gives the gates from which C-scans are made.
    /// </summary>
    public interface ICScanGateAccessor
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
        /// Gets current gate selector.
        /// </summary>
        IChoiceProperty<IGate> GetCurrentGateSelector();

        /// <summary>
        /// Gets the gate of an identifier.
        /// </summary>
        IGate GetGate(uint gateId);
    }
}
