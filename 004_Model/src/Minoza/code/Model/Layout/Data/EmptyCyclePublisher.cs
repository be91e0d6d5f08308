/*
 * Keeps lists of empty-cycle publishers keyed by group id and, on Publish, asks each publisher in
 * that group to publish an empty cycle, in the order they were added.
 */
namespace Minoza.Model.Layout.Data
{
    using System.Collections.Generic;
    using System.Linq;

    public class EmptyCyclePublisher
    {
        private readonly Dictionary<uint, List<IEmptyCyclePublisher>> _emptyCyclePublisherMap;

        public EmptyCyclePublisher()
        {
            _emptyCyclePublisherMap = new Dictionary<uint, List<IEmptyCyclePublisher>>();
        }

        /// <summary>
        /// Duplicates are kept, so a publisher added twice to a group publishes twice.
        /// </summary>
        public virtual void Add(uint groupId, IEmptyCyclePublisher emptyCyclePublisher)
        {
            if (_emptyCyclePublisherMap.ContainsKey(groupId))
            {
                _emptyCyclePublisherMap[groupId].Add(emptyCyclePublisher);
            }
            else
            {
                _emptyCyclePublisherMap[groupId] = new List<IEmptyCyclePublisher> { emptyCyclePublisher };
            }
        }

        /// <summary>
        /// An unknown group is ignored; List.Remove drops only the first match, and a list that
        /// becomes empty stays in the map.
        /// </summary>
        public virtual void Remove(uint groupId, IEmptyCyclePublisher emptyCyclePublisher)
        {
            if (_emptyCyclePublisherMap.ContainsKey(groupId))
            {
                _emptyCyclePublisherMap[groupId].Remove(emptyCyclePublisher);
            }
        }

        public virtual void Publish(uint groupId)
        {
            // This guard is needed because First below throws when no key matches.
            if (_emptyCyclePublisherMap.All(kvp => kvp.Key != groupId))
            {
                // No publisher registered for this group.
                return;
            }

            foreach (var emptyCyclePublisher in _emptyCyclePublisherMap.Where(kvp => kvp.Key == groupId).Select(kvp => kvp.Value).First())
            {
                emptyCyclePublisher.PublishEmptyCycle();
            }
        }
    }
}
