// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Utils
{
    /// <summary>
    /// Maps the contexts of the engine's groups to the contexts of the data layer, which numbers the contexts of all
    /// the groups one after the other.
    /// </summary>
    public sealed class BusinessGroupToDataLayerContextAdapter
    {
        private readonly List<uint> _contextQuantities = new List<uint>();

        /// <summary>
        /// Creates the adapter for a number of groups of a number of contexts each.
        /// </summary>
        public BusinessGroupToDataLayerContextAdapter(uint groupQuantity, uint contextQuantity)
        {
            SetGroupQuantity(groupQuantity, contextQuantity);
        }

        /// <summary>
        /// Sets the number of groups, each with a number of contexts.
        /// </summary>
        public void SetGroupQuantity(uint groupQuantity, uint contextQuantity)
        {
            _contextQuantities.Clear();
            for (uint i = 0; i < groupQuantity; i++)
            {
                _contextQuantities.Add(contextQuantity);
            }
        }

        /// <summary>
        /// Sets the number of contexts of a group.
        /// </summary>
        public void SetContextQuantity(int groupIndex, uint contextQuantity)
        {
            _contextQuantities[groupIndex] = contextQuantity;
        }

        /// <summary>
        /// Gets the first and last data layer contexts of a group.
        /// </summary>
        public void BusinessGroupToDataLayerContextFirstAndLast(int groupIndex, out uint firstContextId, out uint lastContextId)
        {
            if (groupIndex < 0 || groupIndex >= _contextQuantities.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(groupIndex));
            }

            uint first = 0;
            for (int i = 0; i < groupIndex; i++)
            {
                first += _contextQuantities[i];
            }

            firstContextId = first;
            lastContextId = first + Math.Max(_contextQuantities[groupIndex], 1u) - 1;
        }
    }
}
