// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using ISizing = Minoza.Model.UltrasoundTechnology.ISizing;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// What every group of the stand-in keeps: identity, connector, data area, gains, rectification.
    /// </summary>
    internal abstract class ContextGroupBase : IContextGroup
    {
        /// <summary>
        /// Creates a group of a technology on a connector.
        /// </summary>
        protected ContextGroupBase(uint id, ConnectorIdentifier connectorIdentifier, Technology groupTechnology, Technology connectorTechnology, IDataArea dataArea)
        {
            ID = id;
            ConnectorIdentifier = connectorIdentifier;
            GroupTechnology = groupTechnology;
            ConnectorTechnology = connectorTechnology;
            DataArea = dataArea;
            GroupGain = new GroupGain(20.0);
            RectificationType = ValueFactory.Choice(BusinessCore.RectificationType.Absolute, (RectificationType[])Enum.GetValues(typeof(RectificationType)));
            IsVideoFilterEnabled = ValueFactory.Observable(false);
            Sizing = new GroupSizing();
        }

        /// <inheritdoc />
        public uint ID { get; }

        /// <inheritdoc />
        public uint GroupIdentifier => ID;

        /// <inheritdoc />
        public Technology GroupTechnology { get; }

        /// <inheritdoc />
        public Technology ConnectorTechnology { get; }

        /// <inheritdoc />
        public ConnectorIdentifier ConnectorIdentifier { get; }

        /// <inheritdoc />
        public abstract FormationType FormationType { get; }

        /// <inheritdoc />
        public IDataArea DataArea { get; }

        /// <inheritdoc />
        public IGroupGain GroupGain { get; }

        /// <inheritdoc />
        public IChoiceValue<RectificationType> RectificationType { get; }

        /// <inheritdoc />
        public IObservableValue<bool> IsVideoFilterEnabled { get; }

        /// <inheritdoc />
        public bool InterpolationEnabled => false;

        /// <inheritdoc />
        public uint InterpolationFactor => 1;

        /// <inheritdoc />
        public ISizing Sizing { get; }

        /// <inheritdoc />
        public abstract bool CanChangeFormationTypeTo(FormationType formationType);

        /// <summary>Copies the settings of another group of the same kind.</summary>
        internal virtual void CopyFrom(IContextGroup source)
        {
            GroupGain.AcquisitionGain.Value = source.GroupGain.AcquisitionGain.Value;
            GroupGain.SoftGain.Value = source.GroupGain.SoftGain.Value;
            RectificationType.Value = source.RectificationType.Value;
            IsVideoFilterEnabled.Value = source.IsVideoFilterEnabled.Value;
        }
    }
}
