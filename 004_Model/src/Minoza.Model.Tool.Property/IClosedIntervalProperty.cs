using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool.Property
{
    /// <summary>
    /// A closed interval whose bounds are presented properties.
    /// </summary>
    public interface IClosedIntervalProperty<T> where T : IComparable
    {
        /// <summary>
        /// Gets the lower bound.
        /// </summary>
        INumericProperty<T> Minimum { get; }

        /// <summary>
        /// Gets the upper bound.
        /// </summary>
        INumericProperty<T> Maximum { get; }
    }
}
