namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Notifies the current gate of the current group.
    /// </summary>
    public interface ICurrentGateNotifier
    {
    }
}
