/*
 * A disposable layout that can be told the current group changed.
 */
using System;

namespace Minoza.Model.Layout
{
    public interface IInternalLayout : ILayout, IDisposable
    {
        void ChangeCurrentGroup();
    }
}
