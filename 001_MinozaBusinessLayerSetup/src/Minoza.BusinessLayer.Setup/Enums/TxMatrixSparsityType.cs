namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Transmitter matrix sparsity
    /// </summary>
    public enum TxMatrixSparsityType
    {
        /// <summary>
        /// Full transmission matrix
        /// </summary>
        Full_Matrix = 0,
        
        /// <summary>
        /// Sparse transmission matrix
        /// </summary>
        Sparse_1_2 = 1,

        /// <summary>
        /// Sparse transmission matrix
        /// </summary>
        Sparse_1_3 = 2, 

        /// <summary>
        /// Sparse transmission matrix
        /// </summary>
        Sparse_1_4 = 3,

        /// <summary>
        /// Sparse transmission matrix
        /// </summary>
        Sparse_1_8 = 4,

        /// <summary>
        /// Sparse transmission matrix
        /// </summary>
        Sparse_1_16 = 5
    }
}
