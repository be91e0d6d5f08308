namespace Minoza.Model.Probe
{
    /// <summary>
    /// Represents extensions for the IProbeData interface
    /// </summary>
    public static class ProbeInterfaceExtensions
    {
    }
}
