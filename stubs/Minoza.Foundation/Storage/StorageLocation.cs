// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;
using System.IO;

namespace Minoza.Foundation.Storage
{
    /// <summary>
    /// A folder of a storage device.
    /// </summary>
    public class StorageLocation : IStorageLocation
    {
        /// <summary>Creates the location.</summary>
        /// <param name="device">The device the folder is on.</param>
        /// <param name="path">The folder, from the root of <paramref name="device"/>.</param>
        /// <param name="accessRights">What may be done in the folder.</param>
        /// <param name="name">The name of the location.</param>
        public StorageLocation(StorageDevice device, string path, AccessRights accessRights, string name)
        {
            Device = device ?? throw new ArgumentNullException(nameof(device));
            Path = path ?? string.Empty;
            AccessRights = accessRights;
            Name = name;
        }

        /// <summary>The device the folder is on.</summary>
        public StorageDevice Device { get; }

        /// <summary>The folder, from the root of <see cref="Device"/>.</summary>
        public string Path { get; }

        /// <summary>What may be done in the folder.</summary>
        public AccessRights AccessRights { get; }

        /// <summary>The name of the location.</summary>
        public string Name { get; }

        /// <inheritdoc/>
        public string FullPath => System.IO.Path.Combine(Device.Path, Path);
    }
}
