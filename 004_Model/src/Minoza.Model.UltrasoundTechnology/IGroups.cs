using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The groups of the model and the current one.
    /// </summary>
    public interface IGroups : IObservableReadOnlyList<IGroup>
    {
        /// <summary>
        /// Gets the current group.
        /// </summary>
        IChoiceProperty<IGroup> CurrentSelection { get; }

        /// <summary>
        /// Gets a group by its identifier.
        /// </summary>
        bool TryGetById(uint id, out IGroup group);

        /// <summary>
        /// Removes a group (nothing happens when it is not among the groups).
        /// </summary>
        void Remove(IGroup group);
    }
}
