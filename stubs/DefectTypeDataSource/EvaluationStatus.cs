// Stand-in for DefectTypeDataSource, the maker's defect type database, which can't be had: a small working replacement.
namespace DefectTypeDataSource
{
    /// <summary>
    /// Where the evaluation of an indication stands.
    /// </summary>
    public enum EvaluationStatus
    {
        /// <summary>The indication is not evaluated yet.</summary>
        NotEvaluated,

        /// <summary>The indication is evaluated and accepted.</summary>
        Accepted,

        /// <summary>The indication is evaluated and rejected.</summary>
        Rejected,
    }
}
