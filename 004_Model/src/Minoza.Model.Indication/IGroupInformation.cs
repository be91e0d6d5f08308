using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// The group an indication was taken on.
    /// </summary>
    public interface IGroupInformation
    {
        /// <summary>
        /// Gets the identifier of the group.
        /// </summary>
        uint GroupIdentifier { get; }

        /// <summary>
        /// Gets the name the model gave the group.
        /// </summary>
        string AutoName { get; }

        /// <summary>
        /// Gets the name the user gave the group.
        /// </summary>
        IValueProperty<string> UserName { get; }
    }
}
