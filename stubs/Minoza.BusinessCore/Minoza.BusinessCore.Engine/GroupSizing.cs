// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Linq;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using ISizing = Minoza.Model.UltrasoundTechnology.ISizing;
using ICompliance = Minoza.Model.UltrasoundTechnology.Sizing.ICompliance;
using SizingType = Minoza.Model.UltrasoundTechnology.Sizing.SizingType;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The sizing of a group: which sizing curve it uses (none until chosen), its compliance and the point selected.
    /// </summary>
    internal sealed class GroupSizing : ISizing
    {
        /// <summary>
        /// Creates the sizing of a group.
        /// </summary>
        internal GroupSizing()
        {
            SizingType = new ChoiceProperty<SizingType>(ValueFactory.Choice(Minoza.Model.UltrasoundTechnology.Sizing.SizingType.None, ((SizingType[])Enum.GetValues(typeof(SizingType))).Distinct().ToArray()));
            Compliance = new SizingCompliance();
            SelectedSizingPointIndex = ValueFactory.Observable(-1);
        }

        /// <inheritdoc />
        public IChoiceProperty<SizingType> SizingType { get; }

        /// <inheritdoc />
        public ICompliance Compliance { get; }

        /// <inheritdoc />
        public IObservableValue<int> SelectedSizingPointIndex { get; }
    }
}
