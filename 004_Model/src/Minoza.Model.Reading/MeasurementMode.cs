namespace Minoza.Model.Reading
{
    /// <summary>
    /// The measurement modes the readings are grouped by; the reading source knows each by the member's name.
    /// </summary>
    public enum MeasurementMode
    {
    }
}
