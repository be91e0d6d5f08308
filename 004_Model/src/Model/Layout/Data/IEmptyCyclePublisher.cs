/*
 * A public contract with one parameterless method that publishes an empty cycle.
 */
namespace Minoza.Model.Layout.Data
{
    public interface IEmptyCyclePublisher
    {
        void PublishEmptyCycle();
    }
}
