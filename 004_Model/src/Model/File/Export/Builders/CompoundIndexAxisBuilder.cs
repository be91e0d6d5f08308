/*
 * Builds the export index axis of a compound group in angle units. It runs from the first beam
 * angle to the last, stepping by the beam angle step, with the cell count taken from the group's
 * patch.
 */
namespace Minoza.Model.File.Export
{
    using BaseUtil.Net.Unit;
    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.UltrasoundTechnology.MultiElement;

    /// <summary>
    /// This class builds the index axis for a compound group
    /// </summary>
    internal class CompoundIndexAxisBuilder : IIndexAxisBuilder
    {
        /// <inheritdoc />
        public AxisSettings BuildIndexAxis(IGroup group)
        {
            // Reads the compound formation settings, which are assumed to be present for a group
            // routed here by formation type.
            ICompoundFormation compoundFormation = group.FormationSettings.Compound.Value;
            var fromAngle = compoundFormation.FirstBeamAngle.Value;
            var toAngle = compoundFormation.LastBeamAngle.Value;
            var angleStep = compoundFormation.BeamAngleStep.Value;
            return new AxisSettings(UnitType.Angle, fromAngle, toAngle, angleStep, group.Patch.IndexCellQuantity);
        }
    }
}
