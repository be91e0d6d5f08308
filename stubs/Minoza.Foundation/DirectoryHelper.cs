// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System.IO;
using System.Reflection;

namespace Minoza.Foundation
{
    /// <summary>
    /// Folders of the running program, and folder copies and deletions.
    /// </summary>
    public static class DirectoryHelper
    {
        /// <summary>Folder of the running assembly.</summary>
        public static string GetRunningDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Copies the files of <paramref name="sourcePath"/> into <paramref name="destinationPath"/> (created when
        /// missing), overwriting files of the same name; with <paramref name="copySubDirectories"/>, the sub-folders too.
        /// </summary>
        /// <exception cref="DirectoryNotFoundException"><paramref name="sourcePath"/> does not exist.</exception>
        public static void DirectoryCopy(string sourcePath, string destinationPath, bool copySubDirectories)
        {
            Copy(sourcePath, destinationPath, copySubDirectories, false);
        }

        /// <summary>
        /// Copies like <see cref="DirectoryCopy"/>, but keeps the files already in <paramref name="destinationPath"/>:
        /// a copied file whose name is taken gets a free name of the form <c>name (n).ext</c>.
        /// </summary>
        /// <exception cref="DirectoryNotFoundException"><paramref name="sourcePath"/> does not exist.</exception>
        public static void DirectoryCopyWithDuplicatedName(string sourcePath, string destinationPath, bool copySubDirectories)
        {
            Copy(sourcePath, destinationPath, copySubDirectories, true);
        }

        /// <summary>
        /// Deletes the folder <paramref name="path"/> if it exists; with <paramref name="recursive"/>, its content too.
        /// Read-only files are made writable first.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            if (recursive)
            {
                foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
            }

            Directory.Delete(path, recursive);
        }

        private static void Copy(string sourcePath, string destinationPath, bool copySubDirectories, bool keepExisting)
        {
            var source = new DirectoryInfo(sourcePath);
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist: " + sourcePath);
            }

            Directory.CreateDirectory(destinationPath);

            foreach (FileInfo file in source.GetFiles())
            {
                string target = Path.Combine(destinationPath, file.Name);
                if (keepExisting)
                {
                    target = GetFreeFileName(target);
                }

                file.CopyTo(target, true);
            }

            if (!copySubDirectories)
            {
                return;
            }

            foreach (DirectoryInfo subDirectory in source.GetDirectories())
            {
                Copy(subDirectory.FullName, Path.Combine(destinationPath, subDirectory.Name), true, keepExisting);
            }
        }

        private static string GetFreeFileName(string path)
        {
            if (!File.Exists(path))
            {
                return path;
            }

            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int number = 1; ; number++)
            {
                string candidate = Path.Combine(folder, name + " (" + number + ")" + extension);
                if (!File.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
