// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using ValidationType = Minoza.Model.Validation.ValidationType;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The groups of the engine.
    /// </summary>
    public interface IContextGroupList : IObservableReadOnlyList<IContextGroup>
    {
        /// <summary>Creates a group of a technology on a connector.</summary>
        IContextGroup CreateContextGroup(uint id, ConnectorIdentifier connectorIdentifier, Technology groupTechnology);

        /// <summary>Creates a group on a connector as a copy of another.</summary>
        IContextGroup CreateContextGroup(uint id, ConnectorIdentifier connectorIdentifier, IContextGroup source);

        /// <summary>Removes a group.</summary>
        void RemoveGroup(uint id);

        /// <summary>Gets a group of a type by identifier.</summary>
        bool TryGetContextGroup<T>(uint id, out T contextGroup) where T : class, IContextGroup;

        /// <summary>Gets the groups of a type.</summary>
        IEnumerable<T> FilterByType<T>() where T : class, IContextGroup;

        /// <summary>Gets the groups of a technology.</summary>
        ContextGroupCollection<IContextGroup> GetByGroupTechnology(Technology groupTechnology);

        /// <summary>Tells whether groups of a formation type can be added.</summary>
        bool CanAddNGroupsOfType(int count, FormationType formationType);

        /// <summary>Tells whether a default group of a technology can be created.</summary>
        bool CanCreateDefaultGroup(Technology groupTechnology, out IList<ValidationType> validationTypes);

        /// <summary>Tells whether a group can be cloned.</summary>
        bool CanCloneGroup(IContextGroup contextGroup, out IList<ValidationType> validationTypes);

        /// <summary>Tells whether groups can be cloned.</summary>
        bool CanCloneGroups(IEnumerable<IContextGroup> contextGroups, out IList<ValidationType> validationTypes);
    }
}
