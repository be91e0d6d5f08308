// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net
{
    /// <summary>
    /// Converts values of <typeparamref name="TFrom"/> into <typeparamref name="TTo"/> and back.
    /// </summary>
    public interface IConverter<TFrom, TTo>
    {
        /// <summary>
        /// Converts a value into <typeparamref name="TTo"/>.
        /// </summary>
        TTo Convert(TFrom value);

        /// <summary>
        /// Converts a value back into <typeparamref name="TFrom"/>.
        /// </summary>
        TFrom ConvertBack(TTo value);
    }
}
