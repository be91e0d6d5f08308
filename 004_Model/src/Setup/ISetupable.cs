/*
 * Generic contract to extract, apply and compare a setup of type T.
 */
namespace Minoza.Model.Setup
{
    internal interface ISetupable<T>
    {
        T ExtractSetup();

        void ApplySetup(T newSetup);

        bool CompareSetup(T setupToCompare);
    }
}
