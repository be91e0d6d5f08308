// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using ISizing = Minoza.Model.UltrasoundTechnology.ISizing;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// A group of contexts: the engine's group, of one technology on one connector.
    /// </summary>
    public interface IContextGroup
    {
        /// <summary>Gets the group identifier.</summary>
        uint ID { get; }

        /// <summary>Gets the group identifier (the same as <see cref="ID"/>).</summary>
        uint GroupIdentifier { get; }

        /// <summary>Gets the technology of the group.</summary>
        Technology GroupTechnology { get; }

        /// <summary>Gets the technology of the connector the group is on.</summary>
        Technology ConnectorTechnology { get; }

        /// <summary>Gets the connector the group is on.</summary>
        ConnectorIdentifier ConnectorIdentifier { get; }

        /// <summary>Gets the formation type of the group.</summary>
        FormationType FormationType { get; }

        /// <summary>Gets the data area of the group.</summary>
        IDataArea DataArea { get; }

        /// <summary>Gets the gains of the group.</summary>
        IGroupGain GroupGain { get; }

        /// <summary>Gets the rectification of the A-scan.</summary>
        IChoiceValue<RectificationType> RectificationType { get; }

        /// <summary>Gets whether the video filter is enabled.</summary>
        IObservableValue<bool> IsVideoFilterEnabled { get; }

        /// <summary>Gets whether the A-scans are interpolated.</summary>
        bool InterpolationEnabled { get; }

        /// <summary>Gets the interpolation factor of the A-scans.</summary>
        uint InterpolationFactor { get; }

        /// <summary>Gets the sizing of the group.</summary>
        ISizing Sizing { get; }

        /// <summary>Tells whether the group can change to a formation type.</summary>
        bool CanChangeFormationTypeTo(FormationType formationType);
    }
}
