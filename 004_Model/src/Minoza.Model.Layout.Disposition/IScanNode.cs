using System;

namespace Minoza.Model.Layout.Disposition
{
    /// <summary>
    /// An area of a layout tree that shows a scan.
    /// </summary>
    public interface IScanNode : IAreaNode, IDisposable
    {
        /// <summary>
        /// Gets the angle the scan is rotated by, in degrees.
        /// </summary>
        double RotationAngle { get; }

        /// <summary>
        /// Gets whether the scan is the selected one.
        /// </summary>
        bool Selected { get; }

        /// <summary>
        /// Gets the scan as a given type.
        /// </summary>
        /// <typeparam name="T">The type wanted.</typeparam>
        /// <returns>The scan.</returns>
        T GetScanAsType<T>();

        /// <summary>
        /// Tells whether the scan is of a given type.
        /// </summary>
        /// <typeparam name="T">The type checked.</typeparam>
        /// <returns>True when the scan is a <typeparamref name="T"/>.</returns>
        bool IsScanOfType<T>();
    }
}
