namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// How two alarm conditions combine (saved form of the model's Tool.BooleanOperator).
    /// </summary>
    public enum BooleanOperator
    {
        /// <summary>And.</summary>
        And,

        /// <summary>Or.</summary>
        Or
    }
}
