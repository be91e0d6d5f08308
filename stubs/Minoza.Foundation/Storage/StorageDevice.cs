// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;
using System.IO;

namespace Minoza.Foundation.Storage
{
    /// <summary>
    /// A storage device, known by the root of its file system.
    /// </summary>
    public class StorageDevice
    {
        /// <summary>Creates the device whose file system starts at <paramref name="path"/>.</summary>
        /// <exception cref="ArgumentException"><paramref name="path"/> is empty.</exception>
        public StorageDevice(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A storage device needs a root path.", nameof(path));
            }

            Path = path;
        }

        /// <summary>The device the running program is on.</summary>
        public static StorageDevice RunningDevice => new StorageDevice(System.IO.Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));

        /// <summary>The root of the device's file system.</summary>
        public string Path { get; }
    }
}
