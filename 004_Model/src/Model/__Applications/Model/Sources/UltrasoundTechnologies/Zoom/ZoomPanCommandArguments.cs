/*
 * Bundles one zoom-and-pan request, an identifier with its zoom and pan factors, so ZoomCommand
 * can apply batches. Create fills all three fields.
 */
namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal struct ZoomPanCommandArguments
    {
        public ZoomPanIdentifier Identifier;
        public double ZoomFactor;
        public double PanFactor;

        public static ZoomPanCommandArguments Create(ZoomPanIdentifier identifier, double zoomFactor, double panFactor)
        {
            return new ZoomPanCommandArguments
            {
                Identifier = identifier,
                ZoomFactor = zoomFactor,
                PanFactor = panFactor
            };
        }
    }
}
