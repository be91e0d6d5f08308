namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// The zone of influence of a TFM computation zone.
    /// </summary>
    public interface IZoneOfInfluence
    {
    }
}
