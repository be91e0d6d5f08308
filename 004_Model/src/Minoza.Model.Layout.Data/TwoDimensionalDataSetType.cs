namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The kind of curve of a two-dimensional data set.
    /// </summary>
    public enum TwoDimensionalDataSetType
    {
        /// <summary>
        /// A line through all the points.
        /// </summary>
        LineThrough
    }
}
