/*
 * Cursor whose position is a numeric property of type double.
 */
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    public interface ICursor
    {
        INumericProperty<double> Position { get; }
    }
}
