namespace Minoza.Model.File.Export
{
    using Minoza.Model.UltrasoundTechnology;

    /// <summary>
    /// This class builds the index axis for a default group
    /// </summary>
    internal class DefaultIndexAxisBuilder : IIndexAxisBuilder
    {
        /// <inheritdoc />
        public AxisSettings BuildIndexAxis(IGroup group)
        {
            var from = group.Patch.IndexStart.Value;
            var to = group.Patch.IndexEnd.Value;
            var step = group.Patch.IndexResolution.Value;
            // The axis unit comes from IndexStart. The end and resolution values are passed as
            // they are, without conversion.
            return new AxisSettings(group.Patch.IndexStart.Unit, from, to, step, group.Patch.IndexCellQuantity);
        }
    }
}
