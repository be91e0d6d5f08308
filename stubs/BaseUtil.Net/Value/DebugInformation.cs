// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Names a value or property for diagnostics: where it was made and what it is.
    /// </summary>
    public class DebugInformation
    {
        /// <summary>
        /// Creates empty information.
        /// </summary>
        public DebugInformation()
        {
        }

        /// <summary>
        /// Creates information with an identifier.
        /// </summary>
        public DebugInformation(int id)
        {
            Id = id;
        }

        /// <summary>
        /// Creates information with an identifier and a name.
        /// </summary>
        public DebugInformation(int id, string debugName)
        {
            Id = id;
            DebugName = debugName;
        }

        /// <summary>
        /// A number that tells apart items of the same kind.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The name of the item.
        /// </summary>
        public string DebugName { get; set; }

        /// <summary>
        /// The type (full name) that made the item.
        /// </summary>
        public string NameSpace { get; set; }

        /// <summary>
        /// The method that made the item.
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// The name of the object that owns the item.
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// The information on one line.
        /// </summary>
        public override string ToString()
        {
            return $"{NameSpace}.{MethodName}: {OwnerName}/{DebugName} #{Id}";
        }
    }
}
