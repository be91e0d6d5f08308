/*
 * A disposable axis that can bind its start, its range or both to numeric properties, and release
 * every binding with UnbindAll.
 */
using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// Interface to a Axis.
    /// </summary>
    internal interface IInternalAxis : IAxis, IDisposable
    {
        void BindStart(INumericProperty<double> start);
        void BindRange(INumericProperty<double> range);
        void BindAll(INumericProperty<double> start, INumericProperty<double> range);
        void UnbindAll();
    }
}
