namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// Holds the group data ID shared with registered handlers. An ID of -1 with IsInitialized
    /// false means no ID has been set yet or the owner was disposed.
    /// </summary>
    internal sealed class GroupDataAccessor : IGroupDataAccessor
    {
        private const int InvalidDataID = -1;

        public int GroupDataID { get; private set; } = InvalidDataID;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Any value is accepted, including -1, so IsInitialized rather than the ID tells whether
        /// it was set.
        /// </summary>
        public void InitializeGroupDataID(int groupDataID)
        {
            GroupDataID = groupDataID;
            IsInitialized = true;
        }

        public void Invalidate()
        {
            GroupDataID = InvalidDataID;
            IsInitialized = false;
        }
    }
}
