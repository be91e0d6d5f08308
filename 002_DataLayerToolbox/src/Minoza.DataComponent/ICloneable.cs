namespace Minoza.DataComponent
{
    /// <summary>
    /// An object that makes a typed copy of itself.
    /// </summary>
    /// <typeparam name="T">Type of the copy.</typeparam>
    public interface ICloneable<out T>
    {
        /// <summary>Returns a copy of this object.</summary>
        T Clone();
    }
}
