// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// Where a gate lies in an A-scan of a cycle.
    /// </summary>
    public interface IGateWindow
    {
        /// <summary>Gets the gate.</summary>
        ushort GateId { get; }

        /// <summary>Gets the identifier that tags the data (the group data identifier of the configuration).</summary>
        int GroupDataId { get; }

        /// <summary>Gets the gate start on the A-scan position axis.</summary>
        float GateStart { get; }

        /// <summary>Gets the gate range on the A-scan position axis.</summary>
        float GateRange { get; }

        /// <summary>Gets the gate start, in seconds from the pulse.</summary>
        float AbsoluteGateStart { get; }

        /// <summary>Gets the gate range, in seconds.</summary>
        float AbsoluteGateRange { get; }
    }
}
