// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value
{
    /// <summary>
    /// A step kept here, which can be changed.
    /// </summary>
    public class FixedResolution<T> : Resolution<T>
    {
        private T _value;

        /// <summary>
        /// Creates the step.
        /// </summary>
        public FixedResolution(T value)
        {
            _value = value;
        }

        /// <inheritdoc />
        public override T Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                RaiseResolutionChanged();
            }
        }
    }
}
