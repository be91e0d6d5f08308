/*
 * Keeps a group's numeric identifier, its automatic name and a caller-supplied user name property,
 * all set once in the constructor and only readable afterwards.
 */
namespace Minoza.Model.Indication
{
    using BaseUtil.Net.Value.Presentation;

    internal class GroupInformation : IGroupInformation
    {
        public uint GroupIdentifier { get; }

        public string AutoName { get; }

        public IValueProperty<string> UserName { get; }

        public GroupInformation(uint groupIdentifier, string autoName, IValueProperty<string> userName)
        {
            this.GroupIdentifier = groupIdentifier;
            this.AutoName = autoName;
            // The property object is stored as passed, so the caller and this instance share it.
            this.UserName = userName;
        }
    }
}
