// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// Sparsity of the full matrix capture transmission matrix.
    /// </summary>
    public enum TxMatrixSparsityType
    {
        /// <summary>
        /// Full transmission matrix.
        /// </summary>
        Full_Matrix,

        /// <summary>
        /// One transmitter out of two.
        /// </summary>
        Sparse_1_2,

        /// <summary>
        /// One transmitter out of three.
        /// </summary>
        Sparse_1_3,

        /// <summary>
        /// One transmitter out of four.
        /// </summary>
        Sparse_1_4,

        /// <summary>
        /// One transmitter out of eight.
        /// </summary>
        Sparse_1_8,

        /// <summary>
        /// One transmitter out of sixteen.
        /// </summary>
        Sparse_1_16
    }
}
