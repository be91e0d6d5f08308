namespace Minoza.Model.Tool
{
    /// <summary>
    /// How two conditions combine.
    /// </summary>
    public enum BooleanOperator
    {
        /// <summary>
        /// Both conditions must hold.
        /// </summary>
        And,

        /// <summary>
        /// One of the conditions must hold.
        /// </summary>
        Or
    }
}
