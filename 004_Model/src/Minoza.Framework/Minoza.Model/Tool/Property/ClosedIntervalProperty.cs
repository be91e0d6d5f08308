/*
 * Pairs two numeric properties as the lower and upper bounds of a closed interval, storing them
 * exactly as given.
 */
using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool.Property
{
    public class ClosedIntervalProperty<T> : IClosedIntervalProperty<T> where T : IComparable
    {
        public INumericProperty<T> Minimum { get; }
        public INumericProperty<T> Maximum { get; }

        public ClosedIntervalProperty(INumericProperty<T> min, INumericProperty<T> max)
        {
            Minimum = min;
            Maximum = max;
        }
    }
}
