/*
 * Per-type operations a repository needs: series, identifier and name of an item, a name built
 * from model and serial number, and reading or writing an item at a file path.
 */
namespace Minoza.Model.Probe.Persistence
{
    internal interface ITypeAccessor<T>
    {
        string GetSerie(T item);

        ProbeIdentifier GetIdentifier(T item);

        string GetName(T item);

        string GetName(string model, string serialNumber);

        T Read(string filePath);

        void Write(T item, string filePath);
    }
}
