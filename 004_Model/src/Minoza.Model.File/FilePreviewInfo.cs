namespace Minoza.Model.File
{
    /// <summary>
    /// What the preview of a file gives: its preview image, or why it could not be read.
    /// </summary>
    public class FilePreviewInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilePreviewInfo"/> class.
        /// </summary>
        public FilePreviewInfo(byte[] preview, string error = null)
        {
            Preview = preview;
            Error = error;
        }

        /// <summary>
        /// Gets the preview image stored in the file (empty when the file has none).
        /// </summary>
        public byte[] Preview { get; }

        /// <summary>
        /// Gets why the file could not be previewed, or null.
        /// </summary>
        public string Error { get; }
    }
}
