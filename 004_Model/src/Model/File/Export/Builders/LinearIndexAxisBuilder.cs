namespace Minoza.Model.File.Export
{
    using BaseUtil.Net.Unit;
    using Minoza.Model.UltrasoundTechnology;

    /// <summary>
    /// This class builds the index axis for a linear group
    /// </summary>
    internal class LinearIndexAxisBuilder : IIndexAxisBuilder
    {
        /// <inheritdoc />
        public AxisSettings BuildIndexAxis(IGroup group)
        {
            // The axis counts contexts with no unit, from 1 to the context count with step 1. For
            // example, 16 contexts give 1 to 16. With no contexts, the end is 0, below the start.
            double fromAngle = 1;
            double toAngle = group.FormationSettings.Contexts.Value.Count;
            double step = 1;
            return new AxisSettings(UnitType.Unknown, fromAngle, toAngle, step, group.Patch.IndexCellQuantity);
        }
    }
}
