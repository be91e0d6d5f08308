/*
 * Reports the free bytes available on the drive holding the running storage device's path, or 0
 * when that drive isn't ready.
 */
using System.IO;
using Minoza.Foundation.Storage;

namespace Minoza.Model.File
{
    public static class HardDiskTool
    {
        public static long GetAvailableFreeSpace()
        {
            var drive = new DriveInfo(Path.GetPathRoot(StorageDevice.RunningDevice.Path));

            if (!drive.IsReady)
            {
                return 0;
            }

            return drive.AvailableFreeSpace;
        }
    }
}
