// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Workflow
{
    /// <summary>
    /// The result of reading a DXF file into a custom weld overlay.
    /// </summary>
    public sealed class DxfResult
    {
        /// <summary>
        /// Creates a result.
        /// </summary>
        public DxfResult(ResultType result)
        {
            Result = result;
        }

        /// <summary>
        /// The results of reading a DXF file.
        /// </summary>
        public enum ResultType
        {
            /// <summary>The overlay was read.</summary>
            Success,

            /// <summary>The file is not a valid DXF file.</summary>
            ErrorInvalidDxf,

            /// <summary>The overlay was read but is large.</summary>
            LargeOverlay
        }

        /// <summary>Gets the result.</summary>
        public ResultType Result { get; }
    }
}
