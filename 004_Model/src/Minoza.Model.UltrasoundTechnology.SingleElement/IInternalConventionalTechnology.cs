namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// The conventional technology, with what the model needs inside.
    /// </summary>
    internal interface IInternalConventionalTechnology : IConventionalTechnology
    {
        /// <summary>
        /// Gets the business technology.
        /// </summary>
        Minoza.BusinessCore.Conventional.IConventionalTechnology BusinessTechnology { get; }

        /// <summary>
        /// Gets the internal connector.
        /// </summary>
        IInternalSingleElementConnector InternalConnector { get; }

        /// <summary>
        /// Updates what depends on the number of groups, after it changed.
        /// </summary>
        void OnGroupQuantityChanged();
    }
}
