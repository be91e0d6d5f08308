namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// What the model knows of the phased array adapter plugged on the instrument.
    /// </summary>
    public interface IPhasedArrayAdapterInformation
    {
        /// <summary>
        /// Gets the model.
        /// </summary>
        string Model { get; }
    }
}
