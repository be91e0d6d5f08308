/*
 * Internal plate that exposes its thickness as a concrete numeric property.
 */
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    public interface IInternalPlate : IPlate
    {
        NumericProperty<double> InternalThickness { get; }
    }
}
