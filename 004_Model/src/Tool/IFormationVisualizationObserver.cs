/*
 * Observer whose single Update call is made on formation visualization changes.
 */
namespace Minoza.Model.Tool
{
    public interface IFormationVisualizationObserver
    {
        void Update();
    }
}
