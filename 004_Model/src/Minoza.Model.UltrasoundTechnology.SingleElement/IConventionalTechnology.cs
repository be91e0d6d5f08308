namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// The conventional technology: its connectors and the groups it creates.
    /// </summary>
    public interface IConventionalTechnology
    {
    }
}
