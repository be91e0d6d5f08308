/*
 * Creates internal cursors on a display axis for a given usage. A cursor is fed either by a
 * numeric property or by a position accessor, whose ownership the caller may hand over.
 */
using Minoza.Model.Data;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Position;
using BtPresentation = BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Factories
{
    interface ICursorFactory
    {
        bool TryCreate(IDisplayAxis sourceAxis, CursorUsage usage, BtPresentation.INumericProperty<double> source, out IInternalCursor cursor);

        bool TryCreate(IDisplayAxis sourceAxis, CursorUsage usage,
            IPositionAccessor source, bool takeAccessorOwnership, out IInternalCursor cursor);
    }
}
