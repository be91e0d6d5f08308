namespace Minoza.Model
{
    /// <summary>
    /// Controls the acquisition: what the model's users ask of it.
    /// </summary>
    public interface IAcquisitionController
    {
        /// <summary>
        /// Makes the group whose identifier is <paramref name="groupIndex"/> the one the acquisition follows.
        /// </summary>
        /// <param name="groupIndex">The identifier of the group.</param>
        void ChangeGroupIndex(uint groupIndex);
    }
}
