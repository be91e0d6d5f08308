/*
 * Returns a mutable list of positions for one axis and position type.
 */
using System.Collections.Generic;
using Minoza.Model.Data;

namespace Minoza.Model.Position
{
    internal interface IGroupPositionCollection
    {
        List<Position> GetPositions(AxisType axisType, PositionType type);
    }
}
