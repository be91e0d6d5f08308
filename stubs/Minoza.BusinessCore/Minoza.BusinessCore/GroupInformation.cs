// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// A group the engine reports about, with the error found.
    /// </summary>
    public sealed class GroupInformation
    {
        /// <summary>
        /// Creates the information of a group.
        /// </summary>
        public GroupInformation(uint groupId, string errorMessage)
        {
            GroupId = groupId;
            ErrorMessage = errorMessage;
        }

        /// <summary>Gets the group identifier.</summary>
        public uint GroupId { get; }

        /// <summary>Gets the error message.</summary>
        public string ErrorMessage { get; }
    }
}
