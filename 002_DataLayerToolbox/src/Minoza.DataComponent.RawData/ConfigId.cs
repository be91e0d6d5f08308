namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Configuration identifier of a raw cycle: changes of settings that stop the acquisition and changes that don't.
    /// </summary>
    public struct ConfigId
    {
        /// <summary>Count of configuration changes made without stopping the acquisition.</summary>
        public uint NotStoppingAcquisition;

        /// <summary>Count of configuration changes that stopped the acquisition.</summary>
        public uint StoppingAcquisition;

        /// <summary>Reserved.</summary>
        public uint Reserved1;

        /// <summary>Reserved.</summary>
        public uint Reserved2;
    }
}
