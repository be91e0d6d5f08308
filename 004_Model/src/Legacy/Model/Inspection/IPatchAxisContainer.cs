namespace Minoza.Model.Inspection
{
    /// <summary>
    /// Gives access to the scan and index axes as IModelAxis.
    /// </summary>
    internal interface IPatchAxisContainer
    {
        /// <summary>
        /// The scan axis
        /// </summary>
        IModelAxis Scan { get; }

        /// <summary>
        /// The Index axis
        /// </summary>
        IModelAxis Index { get; }
    }
}
