// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Alarm
{
    /// <summary>
    /// How the two conditions of an alarm combine.
    /// </summary>
    public enum AlarmOperator
    {
        /// <summary>
        /// Both conditions must hold.
        /// </summary>
        And,

        /// <summary>
        /// Either condition may hold.
        /// </summary>
        Or
    }
}
