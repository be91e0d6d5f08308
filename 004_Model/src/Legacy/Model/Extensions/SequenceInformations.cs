/*
 * Holds a sequence's minimum, maximum and step, and whether the step stays constant.
 */
namespace Minoza.Model.Extensions
{
    internal struct SequenceInformations<T>
    {
        public T Minimum;
        public T Maximum;
        public bool IsStepConstant;
        public T Step;
    }
}
