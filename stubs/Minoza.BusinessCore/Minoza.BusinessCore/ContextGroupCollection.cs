// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections;
using System.Collections.Generic;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// A selection of groups.
    /// </summary>
    /// <typeparam name="T">The type of the groups.</typeparam>
    public sealed class ContextGroupCollection<T> : IEnumerable<T> where T : IContextGroup
    {
        private readonly List<T> _groups;

        /// <summary>
        /// Creates the selection.
        /// </summary>
        public ContextGroupCollection(IEnumerable<T> groups)
        {
            _groups = new List<T>(groups);
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            return _groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
