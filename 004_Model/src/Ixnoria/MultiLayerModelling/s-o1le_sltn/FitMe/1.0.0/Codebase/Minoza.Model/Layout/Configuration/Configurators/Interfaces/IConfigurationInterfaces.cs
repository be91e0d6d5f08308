/*
 * Declares the accessor that a configurator returns when a data handler is registered, giving its
 * readiness and group data ID, plus fixed pipeline frequency values per scan kind.
 */
namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// Rule to identify the group/cycle accessors processing back events.
    /// </summary>
    public interface IGroupDataAccessor
    {
        bool IsInitialized { get; }

        int GroupDataID { get; }
    }

    /// <summary>
    /// The class is internal and static and holds only uint constants, whose values are fixed at
    /// compile time.
    /// </summary>
    static class PipelineFrequency
    {
        public const uint AScan = 60;
        public const uint CScan = 20;
        public const uint SScan = 20;
        public const uint BScan = 20;

        public const uint EndScan = 20;
        public const uint TotalFocusingMethodEndScan = 20;
        public const uint TotalFocusingMethodScrollingScan = 20;

        public const uint CalibrationEnvelope = 20;
        public const uint CalibrationReferenceGate = 5;
        public const uint Readings = 5;
    }
}
