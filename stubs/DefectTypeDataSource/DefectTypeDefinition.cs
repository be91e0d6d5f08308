// Stand-in for DefectTypeDataSource, the maker's defect type database, which can't be had: a small working replacement.
namespace DefectTypeDataSource
{
    /// <summary>
    /// A defect type of the database.
    /// </summary>
    public class DefectTypeDefinition
    {
        /// <summary>Creates the defect type known by <paramref name="key"/>.</summary>
        public DefectTypeDefinition(string key)
        {
            Key = key;
        }

        /// <summary>The key of the defect type (not translated).</summary>
        public string Key { get; }
    }
}
