/*
 * Builds the export index axis of a sectorial group in angle units. It runs from the first beam
 * angle to the last, stepping by the beam angle step, with the cell count taken from the group's
 * patch.
 */
namespace Minoza.Model.File.Export
{
    using BaseUtil.Net.Unit;
    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.UltrasoundTechnology.MultiElement;

    /// <summary>
    /// This class builds the index axis for a sectorial group
    /// </summary>
    internal class SectorialIndexAxisBuilder : IIndexAxisBuilder
    {
        /// <inheritdoc />
        public AxisSettings BuildIndexAxis(IGroup group)
        {
            // Reads the sectorial formation settings, which are expected to exist for a group
            // whose formation type is sectorial.
            ISectorialFormation sectorialFormation = group.FormationSettings.Sectorial.Value;
            var fromAngle = sectorialFormation.FirstBeamAngle.Value;
            var toAngle = sectorialFormation.LastBeamAngle.Value;
            var angleStep = sectorialFormation.BeamAngleStep.Value;
            return new AxisSettings(UnitType.Angle, fromAngle, toAngle, angleStep, group.Patch.IndexCellQuantity);
        }
    }
}
