/*
 * Backup returns an IStateRestorer, whose Restore call is the way back to the captured state.
 */
namespace Minoza.Model.Tool
{
    internal interface IStateBackuper
    {
        IStateRestorer Backup();
    }
}
