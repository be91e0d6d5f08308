namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// A column of the TFM computation zone.
    /// </summary>
    public interface IColumn
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        uint ID { get; }
    }
}
