namespace Minoza.Model
{
    /// <summary>
    /// A group whose TFM delays the engine found invalid, and why.
    /// </summary>
    public sealed class InvalidDelaysGroupInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidDelaysGroupInformation"/> class.
        /// </summary>
        public InvalidDelaysGroupInformation(uint groupId, string errorMessage)
        {
            GroupId = groupId;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets the group identifier.
        /// </summary>
        public uint GroupId { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage { get; }
    }
}
