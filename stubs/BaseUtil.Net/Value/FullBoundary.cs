// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Lower and upper limits kept here, which can be changed.
    /// </summary>
    public class FullBoundary<T> : Boundary<T>
    {
        private T _minimum;
        private T _maximum;

        /// <summary>
        /// Creates the limits.
        /// </summary>
        public FullBoundary(T minimum, T maximum)
        {
            _minimum = minimum;
            _maximum = maximum;
        }

        /// <inheritdoc />
        public override T Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                SetBoundaries(value, _maximum);
            }
        }

        /// <inheritdoc />
        public override T Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                SetBoundaries(_minimum, value);
            }
        }

        /// <summary>
        /// Changes both limits at once.
        /// </summary>
        public void SetBoundaries(T minimum, T maximum)
        {
            _minimum = minimum;
            _maximum = maximum;
            RaiseMinimumChanged();
        }
    }
}
