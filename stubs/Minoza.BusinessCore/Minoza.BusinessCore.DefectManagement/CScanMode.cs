// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.DefectManagement
{
    /// <summary>
    /// How a C-scan shows the defects.
    /// </summary>
    public enum CScanMode
    {
        /// <summary>
        /// The C-scan alone.
        /// </summary>
        SimpleMode,

        /// <summary>
        /// The C-scan with the defects pinned up on it.
        /// </summary>
        Pinup
    }
}
