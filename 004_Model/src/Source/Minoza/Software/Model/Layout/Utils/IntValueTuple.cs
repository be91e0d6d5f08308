/*
 * A pair of ints, First and Last; the one-value constructor sets both, and Empty is the default
 * pair of zeros.
 */
namespace Minoza.Model.Layout.Utils
{
    internal struct IntValueTuple
    {
        public static readonly IntValueTuple Empty = new IntValueTuple();

        public int First;
        public int Last;

        public IntValueTuple(int value)
        {
            First = value;
            Last = value;
        }
    }
}
