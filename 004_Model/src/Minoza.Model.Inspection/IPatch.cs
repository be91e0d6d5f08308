using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Inspection
{
    /// <summary>
    /// The area of the part an inspection covers.
    /// </summary>
    public interface IPatch
    {
        /// <summary>
        /// Gets the start along the scan axis.
        /// </summary>
        INumericProperty<double> ScanStart { get; }

        /// <summary>
        /// Gets the range along the scan axis.
        /// </summary>
        INumericProperty<double> ScanRange { get; }

        /// <summary>
        /// Gets the end along the scan axis.
        /// </summary>
        INumericProperty<double> ScanEnd { get; }

        /// <summary>
        /// Gets the resolution along the scan axis.
        /// </summary>
        INumericProperty<double> ScanResolution { get; }

        /// <summary>
        /// Gets the start along the index axis.
        /// </summary>
        INumericProperty<double> IndexStart { get; }

        /// <summary>
        /// Gets the range along the index axis.
        /// </summary>
        INumericProperty<double> IndexRange { get; }

        /// <summary>
        /// Gets the end along the index axis.
        /// </summary>
        INumericProperty<double> IndexEnd { get; }

        /// <summary>
        /// Gets the resolution along the index axis.
        /// </summary>
        INumericProperty<double> IndexResolution { get; }

        /// <summary>
        /// Gets the step along the index axis.
        /// </summary>
        INumericProperty<double> IndexStep { get; }

        /// <summary>
        /// Gets the number of cells along the scan axis.
        /// </summary>
        int ScanCellQuantity { get; }

        /// <summary>
        /// Gets the number of cells along the index axis.
        /// </summary>
        int IndexCellQuantity { get; }
    }
}
