// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
namespace Minoza.Foundation
{
    /// <summary>
    /// What <see cref="UniqueNameGenerator"/> puts between a name and the number that makes it unique.
    /// </summary>
    public enum SeparatorType
    {
        /// <summary>A space: "Name 2".</summary>
        Space,

        /// <summary>A dash: "Name-2".</summary>
        Dash,

        /// <summary>Nothing: the number comes right after the name, which ends with its own separator ("Name_" gives "Name_2").</summary>
        AfterSeparator,
    }
}
