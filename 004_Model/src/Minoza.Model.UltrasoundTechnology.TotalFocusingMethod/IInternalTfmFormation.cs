namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// A total focusing method formation, as the model holds it.
    /// </summary>
    internal interface IInternalTfmFormation : ITotalFocusingMethodFormation
    {
    }
}
