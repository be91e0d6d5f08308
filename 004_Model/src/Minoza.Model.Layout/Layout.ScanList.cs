using System.Linq;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// The list of the layout's scans, offered as the choice of its current scan.
    /// </summary>
    internal sealed partial class Layout
    {
        /// <summary>
        /// Offers the scan nodes of the tree as the choice of <see cref="CurrentScan"/>: the node marked selected is
        /// the current one, or the first node when none is.
        /// </summary>
        private void UpdateScanListFromTree()
        {
            var scanNodes = _treeProperty.ScanNodes;
            var selected = scanNodes.FirstOrDefault(node => node.Selected) ?? scanNodes.FirstOrDefault();

            _currentScanChoice?.Dispose();
            _currentScanChoice = PropertiesUtils.CreateChoiceProperty<IScanNode>(selected, scanNodes);
        }
    }
}
