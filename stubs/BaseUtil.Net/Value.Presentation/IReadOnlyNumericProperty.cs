// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented number, with its limits, unit, digits and increments.
    /// </summary>
    public interface IReadOnlyNumericProperty<T> : IReadOnlyValueProperty<T>
    {
        /// <summary>
        /// The smallest allowed value, in <see cref="Unit"/>.
        /// </summary>
        T Minimum { get; }

        /// <summary>
        /// The largest allowed value, in <see cref="Unit"/>.
        /// </summary>
        T Maximum { get; }

        /// <summary>
        /// The number of decimal digits shown.
        /// </summary>
        int DecimalDigits { get; }

        /// <summary>
        /// The unit the value is presented in.
        /// </summary>
        UnitType Unit { get; }

        /// <summary>
        /// The step used to increment or decrement the value.
        /// </summary>
        T Increment { get; }

        /// <summary>
        /// The steps to choose from.
        /// </summary>
        IReadOnlyList<T> Increments { get; }

        /// <summary>
        /// The choice of the step among <see cref="Increments"/>.
        /// </summary>
        IReadOnlyChoiceProperty<T> IncrementsChoice { get; }
    }
}
