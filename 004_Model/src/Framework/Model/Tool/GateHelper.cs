using System.Linq;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Utility class for getting gates from <see cref="IGroup"/>.
    /// </summary>
    public static class GateHelper
    {
        /// <summary>
        /// Gets current CScan gates selector from <see cref="IUltrasoundFormation"/>.
        /// </summary>
        /// <param name="group"> <see cref="IGroup"/>.</param>
        /// <returns>The current <see cref="IChoiceProperty{T}"/>.</returns>
        public static IChoiceProperty<IGate> GetCurrentGateSelector(IGroup group)
        {
            // Returns null when the group has no ultrasound formation. Throws when group is null.
            return group.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.GetCurrentGateSelector();
        }

        /// <summary>
        /// Gets the gate from <see cref="IUltrasoundFormation"/>.
        /// </summary>
        /// <param name="group"> <see cref="IGroup"/>.</param>
        /// <param name="gateId">The identifier of the gate on witch to operate.</param>
        /// <returns>The <see cref="IGate"/>.</returns>
        public static IGate GetGate(IGroup group, GateID gateId)
        {
            // This is a direct cast, so a selector that does not implement IReadOnlyChoiceProperty
            // throws InvalidCastException. A null selector passes through as null.
            var availableGates = (IReadOnlyChoiceProperty<IGate>) GetCurrentGateSelector(group);
            // Returns null when no formation exists or no gate matches. The gate ID enum is
            // compared as its unsigned numeric value.
            return availableGates?.AvailableValues.FirstOrDefault(g => g.ID == (uint) gateId);
        }

        /// <summary>
        /// Tells if any gate is enabled on the provided group.
        /// </summary>
        /// <param name="group"></param>
        /// <returns>
        /// True if any gate is enabled on the group on witch to operate.
        /// <para>Otherwise, False.</para>
        /// </returns>
        public static bool IsAnyGateEnabledOnGroup(IGroup group)
        {
            // A null group counts as having no enabled gate.
            if (group == null)
            {
                return false;
            }

            var gateSelect = GetCurrentGateSelector(group);

            if (gateSelect != null)
            {
                return gateSelect.AvailableValues.Any(gate => gate.IsEnabled.Value);
            }

            return false;
        }
    }
}
