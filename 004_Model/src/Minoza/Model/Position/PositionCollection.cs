/*
 * Gathers positions from internal groups in three ways: from every group, from groups of one
 * technology, or from one group by ID. Each call builds a new list that concatenates each matched
 * group's positions in collection order. When nothing matches, the result is an empty list rather
 * than null.
 */
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.Data;
using Minoza.Model.UltrasoundTechnology;
using UltrasoundFoundation;

namespace Minoza.Model.Position
{
	internal class PositionCollection : IInternalPositionCollection
	{
		#region Fields

		private readonly IReadOnlyList<IInternalGroup> _internalGroupCollection;

		#endregion

		#region Constructor

		public PositionCollection(IReadOnlyList<IInternalGroup> internalGroupCollection)
		{
			// A null group list throws ArgumentNullException at construction.
			if (internalGroupCollection == null) throw new System.ArgumentNullException(nameof(internalGroupCollection));

			_internalGroupCollection = internalGroupCollection;
		}

		#endregion

		#region IPositionCollection

		public IReadOnlyList<Position> GetPositions(AxisType axisType, PositionType positionType)
		{
			var result = new List<Position>();
			foreach (var group in _internalGroupCollection)
			{
				var positions = group.PositionList.GetPositions(axisType, positionType);
				result.AddRange(positions);
			}
			return result;
		}

		public IReadOnlyList<Position> GetPositions(AxisType axisType, PositionType positionType, Technology groupTechnology)
		{
			var result = new List<Position>();
			// Groups are matched on the current value of their technology at call time.
			foreach (var group in _internalGroupCollection.Where(group => group.GroupTechnology.Value == groupTechnology))
			{
				var positions = group.PositionList.GetPositions(axisType, positionType);
				result.AddRange(positions);
			}
			return result;
		}

		public IReadOnlyList<Position> GetPositions(AxisType axisType, PositionType positionType, int groupId)
		{
			var result = new List<Position>();
			// IDs are compared after casting to int, and SingleOrDefault throws if two groups
			// share an ID.
			var correspondingGroup = _internalGroupCollection.SingleOrDefault(g => (int)g.ID == groupId);
			if (correspondingGroup != null)
			{
				var positions = correspondingGroup.PositionList.GetPositions(axisType, positionType);
				result.AddRange(positions);
			}
			return result;
		}

		#endregion
	}
}
