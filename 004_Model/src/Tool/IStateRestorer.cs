/*
 * Single Restore call that brings back state captured by IStateBackuper.Backup.
 */
namespace Minoza.Model.Tool
{
    internal interface IStateRestorer
    {
        void Restore();
    }
}
