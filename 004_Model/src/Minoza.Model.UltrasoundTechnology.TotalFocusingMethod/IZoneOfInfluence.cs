namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// The zone of influence of a TFM computation zone.
    /// </summary>
    public interface IZoneOfInfluence
    {
        /// <summary>
        /// Gets the number of rows of the grid the zone is sampled on.
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// Gets the number of columns of the grid the zone is sampled on.
        /// </summary>
        int ColumnCount { get; }

        /// <summary>
        /// Gets the sensitivity index of the zone.
        /// </summary>
        double SensitivityIndex { get; }

        /// <summary>
        /// Gets the index position of a point of the grid, in the distance unit.
        /// </summary>
        float GetPositionX(int rowIndex, int columnIndex);

        /// <summary>
        /// Gets the depth position of a point of the grid (negative downwards), in the distance unit.
        /// </summary>
        float GetPositionY(int rowIndex, int columnIndex);

        /// <summary>
        /// Gets the amplitude at a point of the grid.
        /// </summary>
        double GetAmplitude(int rowIndex, int columnIndex);
    }
}
