// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net
{
    /// <summary>
    /// A converter made of two functions.
    /// </summary>
    public class DelegatedConverter<TFrom, TTo> : IConverter<TFrom, TTo>
    {
        private readonly Func<TTo, TFrom> _convertBack;
        private readonly Func<TFrom, TTo> _convert;

        /// <summary>
        /// Creates the converter from its backward and forward functions.
        /// </summary>
        public DelegatedConverter(Func<TTo, TFrom> convertBack, Func<TFrom, TTo> convert)
        {
            _convertBack = convertBack ?? throw new ArgumentNullException(nameof(convertBack));
            _convert = convert ?? throw new ArgumentNullException(nameof(convert));
        }

        /// <inheritdoc />
        public TTo Convert(TFrom value) => _convert(value);

        /// <inheritdoc />
        public TFrom ConvertBack(TTo value) => _convertBack(value);
    }
}
