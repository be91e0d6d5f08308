/*
 * A scan leaf of the layout tree that holds one configurable scan object, assigned after
 * construction. The node exposes that scan by type and disposes it together with the node.
 */
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Scans;

namespace Minoza.Model.Layout.Disposition
{
    internal class ScanNode : AreaNode, IScanNode, ITreeNode
    {
        private IConfigurableScan _scan;

        public double RotationAngle { set; get; }

        /// <summary>
        /// Casts through object, so a T that does not match the assigned scan throws. Call
        /// IsScanOfType first when the type is not known.
        /// </summary>
        public T GetScanAsType<T>()
        {
            return (T)(object)_scan;
        }

        public bool IsScanOfType<T>()
        {
            return _scan is T;
        }

        public bool Selected { get; set; }

        public ScanNode(ScanType scanType) : base(AreaType.Scan, scanType)
        {

        }

        /// <summary>
        /// Replaces the held reference. A previously assigned scan is not disposed here.
        /// </summary>
        public void AssignScan(IConfigurableScan scan)
        {
            _scan = scan;
        }

        /// <summary>
        /// Safe to call before any scan is assigned, because of the null-conditional call.
        /// </summary>
        public void Dispose()
        {
            _scan?.Dispose();
        }
    }
}
