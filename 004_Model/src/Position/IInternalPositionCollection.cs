/*
 * Reads positions for an axis and a position type, as read-only lists. Two overloads narrow the
 * lookup further, by group technology or by integer group id.
 */
using System.Collections.Generic;
using Minoza.Model.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Position
{
    internal interface IInternalPositionCollection
    {
        IReadOnlyList<Position> GetPositions(AxisType axisType, PositionType positionType);

        IReadOnlyList<Position> GetPositions(AxisType axisType, PositionType positionType, Technology groupTechnology);

        /// <summary>
        /// Note the group id here is an int, while the group queries elsewhere take uint ids.
        /// </summary>
        IReadOnlyList<Position> GetPositions(AxisType axisType, PositionType positionType, int groupId);
    }
}
