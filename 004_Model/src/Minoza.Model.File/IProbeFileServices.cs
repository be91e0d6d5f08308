namespace Minoza.Model.File
{
    /// <summary>
    /// The services on the probe files.
    /// </summary>
    public interface IProbeFileServices
    {
        /// <summary>
        /// Imports the probes of the probe files into the model.
        /// </summary>
        void ImportProbesToModel();
    }
}
