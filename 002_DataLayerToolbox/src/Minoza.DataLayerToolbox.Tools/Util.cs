namespace Minoza.DataLayerToolbox.Tools
{
    /// <summary>
    /// Facts about where the application runs.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// True when the application runs on the instrument itself rather than on a workstation: the IsOnDevice key of
        /// the [Device] section of <see cref="AppIni"/>, false when absent.
        /// </summary>
        public static bool IsOnDevice => AppIni.GetBool("Device", "IsOnDevice");
    }
}
