// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The numbering of the instrument's connectors: 1 is the phased array connector, 2 its conventional (PA-UT)
    /// connector, the conventional UT-UT connectors (P1R1, P2R2) follow from 3 (see ConventionalTechnology), and 5 is the
    /// second phased array connector of the adapter (see PhasedArrayTechnology).
    /// </summary>
    public static class ConnectorIdentifierGenerator
    {
        private const uint FirstUtUtIdentifier = 3;
        private const uint UtUtConnectorQuantity = 2;

        /// <summary>
        /// Tells whether <paramref name="connectorIdentifier"/> is the number of a conventional UT-UT connector.
        /// </summary>
        /// <param name="connectorIdentifier">The identifier number of the connector.</param>
        /// <returns>True for a UT-UT connector.</returns>
        public static bool IsUtUt(uint connectorIdentifier)
        {
            return connectorIdentifier >= FirstUtUtIdentifier && connectorIdentifier < FirstUtUtIdentifier + UtUtConnectorQuantity;
        }
    }
}
