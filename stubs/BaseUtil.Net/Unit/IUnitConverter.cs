// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Unit
{
    /// <summary>
    /// Converts values from <see cref="SourceUnit"/> into <see cref="TargetUnit"/> (<c>Convert</c>) and back
    /// (<c>ConvertBack</c>); <c>Changed</c> is raised when a unit or a parameter of the conversion changes.
    /// </summary>
    public interface IUnitConverter<T> : IValueConverter<T>
    {
        /// <summary>The unit of the values given to <c>Convert</c>.</summary>
        UnitType SourceUnit { get; set; }

        /// <summary>The unit of the values <c>Convert</c> returns.</summary>
        UnitType TargetUnit { get; set; }

        /// <summary>Tells whether this converter converts between <paramref name="unit1"/> and <paramref name="unit2"/>.</summary>
        bool IsConvertible(UnitType unit1, UnitType unit2);

        /// <summary>Gets a new converter doing the same conversion.</summary>
        IUnitConverter<T> Clone();
    }
}
